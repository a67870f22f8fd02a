/*
 * Serves a local implementation by creating a new instance of the requested type on every call,
 * using its parameterless constructor. The client context and service provider are ignored, and
 * CloseService does nothing because the factory holds no open service.
 */
using System;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    /// <summary>
    /// Class is used to provide the calling for a local service implementation .
    /// </summary>
    internal class InProcessServiceFactory : ServiceProxyFactoryBase
    {
        private readonly Type _implementationType = null;
        protected override Type GetImplementationType()
		{
			return _implementationType;
		}
        
#pragma warning disable CA1801 // Examiner les paramètres inutilisés
		protected override TInnerService InternalGetService<TService, TInnerService>(Type type, ClientContextBase context, Lanlavik.ServiceModel.ServiceProvider serviceProvider)
#pragma warning restore CA1801 // Examiner les paramètres inutilisés
		{
			// Uses the `type` argument, not _implementationType. The type must have a
			// parameterless constructor and must be castable to TInnerService, or the call throws.
			return (TInnerService)Activator.CreateInstance(type);
		}

        public InProcessServiceFactory(Type ImplementationType)
        {
            _implementationType = ImplementationType;
        }


#pragma warning disable CA1801 // Examiner les paramètres inutilisés
		internal override void CloseService(bool throwExceptionIfNotOpened)
#pragma warning restore CA1801 // Examiner les paramètres inutilisés
		{
		}
	}
}
