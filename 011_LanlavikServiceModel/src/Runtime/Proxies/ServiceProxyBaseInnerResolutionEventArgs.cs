using System;
namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    /// Arguments de l'evenement de résolution d'un proxy
    /// </summary>
    public class ServiceProxyBaseInnerResolutionEventArgs : EventArgs
    {
        /// <summary>
        /// Instance du Proxy
        /// </summary>
        /// <value>The inner instance.</value>
        public object InnerInstance { get; set; }
        private readonly string _interfaceTypeFullName;
        /// <summary>
        /// Type de l'interface où le proxy doit se résoudre
        /// </summary>
        /// <value>The full name of the interface type.</value>
        public string InterfaceTypeFullName { get { return _interfaceTypeFullName; } }
        /// <summary>
        /// Constructeur de la classe ServiceProxyBaseInnerResolutionEventArgs.
        /// </summary>
        /// <param name="interfaceTypeFullName">Nom du type de l'interface.</param>
        public ServiceProxyBaseInnerResolutionEventArgs(string interfaceTypeFullName)
        {
            // The name is fixed at construction; only InnerInstance is meant to be set by the
            // handler.
            _interfaceTypeFullName = interfaceTypeFullName;
        }
    }
}
