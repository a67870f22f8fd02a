namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// The side a process plays. The parts of the framework name the two sides differently, so
    /// each side carries all its names.
    /// </summary>
    public enum Side
    {
        Client = 0,
        ClientSide = Client,

        Server = 1,
        ServerSide = Server,
        Service = Server,
    }
}
