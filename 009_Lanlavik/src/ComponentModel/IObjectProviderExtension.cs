using System;

namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Asked for a service of a type that the object providers do not describe: ConcreteService is set by the
    /// service provider that has it.
    /// </summary>
    public class InjectedServiceRepositoryGetServiceEventArgs : EventArgs
    {
        public InjectedServiceRepositoryGetServiceEventArgs(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; private set; }

        public object ConcreteService { get; set; }
    }

    /// <summary>
    /// The service providers that give the services injected into described objects (e.g. the WCF service provider
    /// of the service model), asked in the order they were added.
    /// </summary>
    public static class IObjectProviderExtension
    {
        private static event EventHandler<InjectedServiceRepositoryGetServiceEventArgs> _serviceProviders;

        public static void AddServiceProvider(EventHandler<InjectedServiceRepositoryGetServiceEventArgs> serviceProvider)
        {
            Requires.NotNull(serviceProvider, nameof(serviceProvider));
            _serviceProviders += serviceProvider;
        }

        /// <summary>
        /// The service of the type given by the first provider that has one; null when none has.
        /// </summary>
        public static TService GetService<TService>(this IObjectProvider provider)
            where TService : class
        {
            var handlers = _serviceProviders;
            if (handlers == null)
            {
                return null;
            }

            var args = new InjectedServiceRepositoryGetServiceEventArgs(typeof(TService));
            foreach (EventHandler<InjectedServiceRepositoryGetServiceEventArgs> handler in handlers.GetInvocationList())
            {
                handler(provider, args);
                if (args.ConcreteService != null)
                {
                    break;
                }
            }

            return args.ConcreteService as TService;
        }
    }
}
