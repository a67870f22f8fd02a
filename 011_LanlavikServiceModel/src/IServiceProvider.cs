namespace Lanlavik.ServiceModel
{
    /// <summary>Gives a client access to the services of its configuration.</summary>
    public interface IServiceProvider
    {
        TService GetService<TService>();
    }
}
