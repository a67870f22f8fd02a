namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    /// Interface de base du Proxy
    /// </summary>
    public interface IServiceProxyBase : IProxyBase
    {
        /// <summary>
        /// Evenement appele lors de la creation du service
        /// </summary>
        void OnCreate();

        /// <summary>
        /// Operation appelee lors de sortie du bloc using du serviceProxy  
        /// </summary>
        void Abort();

        /// <summary>
        /// Operation appelee lors de sortie du bloc using du serviceProxy  
        /// </summary>
        void Close();

        /// <summary>
        /// Operation appelee lors de l'utilisation du serviceProxy  
        /// </summary>
        void Open();

        /// <summary>
        /// The provider that owns this proxy.
        /// </summary>
        ServiceProvider ServiceProvider { get; }
    }
}
