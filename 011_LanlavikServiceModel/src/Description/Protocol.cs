namespace Lanlavik.ServiceModel.Description
{
    /// <summary>
    /// Protocole de communication.
    /// </summary>
    public enum Protocol 
    {
        NetNamedPipe = 0,

        NetTcp = 1,

        Http = 2 
    }
}
