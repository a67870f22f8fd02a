/*
 * Factory for the single-channel protocol that maps it to its client configuration, contracts
 * explorer and deployment types, and performs no client-configuration initialization.
 */
using Lanlavik.ServiceModel.Configuration.Internal;
using System;

namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    /// Contracts and services factory singleChannel
    /// </summary>
    internal class SingleChannelConfigurationFactory
        : ConfigurationFactoryBase
    {
        private static SingleChannelConfigurationFactory _instance;

        /// <summary>
        /// Created lazily on first read; the setter can replace it, and assigning null makes the
        /// next read create a fresh factory.
        /// </summary>
        internal static SingleChannelConfigurationFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SingleChannelConfigurationFactory();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        protected internal override ProtocolType ProtocolType => ProtocolType.SingleChannel;

        protected internal override Type CustomClientConfigurationType => typeof(SingleChannelClientConfiguration);

        protected internal override Type CustomContractsAndServicesExplorerType => typeof(SingleChannelContractsAndServicesExplorer);

        protected internal override Type ConfigurationDeploymentType => typeof(SingleChannelConfigurationDeployment);

        /// <summary>
        /// No setup is performed here for single-channel clients.
        /// </summary>
        protected internal override void InitializeClientConfiguration(Runtime.StandardServiceParametersBase serviceParameterBase)
        {
        }
    }
}
