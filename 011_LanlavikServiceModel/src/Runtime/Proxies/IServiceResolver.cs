namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    public interface IServiceResolver
    {
        /// <summary>
        /// Resolve a service or a proxy.
        /// </summary>
        /// <param name="interfaceTypeFullName"> For a service, the type full name of the contract. For a proxy, the type full name of the service it proxies. </param>
        object Resolve(string interfaceTypeFullName);
    }
}
