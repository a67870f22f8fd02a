namespace Lanlavik.ServiceModel
{
    using System;
    using System.Reflection;
    using Lanlavik.Runtime;
    using Lanlavik.ServiceModel.Configuration;
    using Lanlavik.ServiceModel.Configuration.Internal;

    /// <summary>
    /// Registers the single channel configuration factory and the Mwc proxy factory when the
    /// assembly is initialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MwcAssemblyInitializerAttribute : InitializerAttribute
    { 
        /// <summary>
        /// En surcharge de la classe de base.
        /// </summary>
        public override void Initialize(Assembly assembly)
        {
            // Remplacement du pattern strategy "One  channel / Two channel" = > "single channel"
            ConfigurationDispatcher.RegisterConfigurationFactory(SingleChannelConfigurationFactory.Instance);

            // Ajout de la générartion de proxy pour Mwc
            ProxyAssemblyFactory.RegisterFactory(new ProxyAssemblyFactoryWithServiceProxyAssemblyBuilder());
        }
    }
}
