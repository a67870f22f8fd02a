namespace Lanlavik.ServiceModel
{
    /// <summary>Base interface of the framework's service contracts.</summary>
    public interface IServiceBase
    {
    }
}
