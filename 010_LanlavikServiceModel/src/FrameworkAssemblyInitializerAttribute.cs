/*
 * Assembly-level initializer. When the framework runs it, it registers this assembly's services:
 * the two WCF configuration factories, the temporary-AppDomain loader as default contract and
 * service explorer, ServiceParametersBase as the service parameters type, and the external service
 * address overload as a service provider events type.
 */
namespace Lanlavik.ServiceModel
{
    using System;
    using System.Reflection;
    using Lanlavik.Runtime;
    using Lanlavik.ServiceModel.Configuration;
    using Lanlavik.ServiceModel.Runtime;

    /// <summary>
    /// Attribut permettant d'enregistrer les factories pour charger les contracts et services dans l'assembly.
    /// </summary>
#pragma warning disable IW0008 // Add missing public API documentation
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class FrameworkAssemblyInitializerAttribute : InitializerAttribute
#pragma warning restore IW0008 // Add missing public API documentation
    {
        /// <summary>
        /// Permet d'initializer l'assembly.
        /// </summary>
        /// <param name="assembly">L'assembly à initializer.</param>
        public override void Initialize(Assembly assembly)
        {
            ConfigurationDispatcher.RegisterConfigurationFactory(WcfConfigurationFactory.Instance);
            ConfigurationDispatcher.RegisterConfigurationFactory(WcfStandardConfigurationFactory.Instance);
            // Each call creates a new loader instance; the two configuration factories register
            // their shared Instance instead.
            ContractsAndServicesExplorer.RegisterDefaultContractsAndServicesAssembliesLoader(new TemporaryAppDomainContractsAndServicesAssembliesLoader());
            StandardServiceParametersBase.RegisterServiceParametersType(typeof(ServiceParametersBase));
            ServiceApplicationDependencyInjector.RegisterServiceProviderManagementEventsType<Lanlavik.ServiceModel.Configuration.WcfClientConfiguration.ExternalServiceManagerOverloadAddress>();
        }
    }
}
