using System;
namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    /// [LanlavikFramework] Un résolver de service par appel de l'evenement NeedResolveInterface
    /// </summary>
    public class ServiceResolverByEvent : IServiceResolver
    {
        /// <summary>
        /// [LanlavikFramework] Gestionnaire d'evenement pour la résolution d'une interface.
        /// </summary>
        public static event EventHandler<ServiceProxyBaseInnerResolutionEventArgs> NeedResolveInterface;

        /// <summary>
        /// [LanlavikFramework] Résoudre l'interface demandée à partir de la configuration
        /// </summary>
        public object Resolve(string interfaceTypeFullName)
        {
            // With no subscriber there is no way to resolve, so this throws rather than returning
            // null.
            if (NeedResolveInterface == null)
            {
                // Mecanisme non implémenté
                throw new NotSupportedException();
            }
            ServiceProxyBaseInnerResolutionEventArgs e = new ServiceProxyBaseInnerResolutionEventArgs(interfaceTypeFullName);
            // The event is raised with a null sender; with several handlers, the InnerInstance set
            // by the last one to write it is returned.
            NeedResolveInterface(null, e);
            return e.InnerInstance;
        }
    }
}
