/*
 * Deployment configuration for the single-channel protocol; its only specialization is that
 * contracts read from the deployment are created as SingleChannelContract instances carrying the
 * contract name and implementation type name.
 */
using Lanlavik.ServiceModel.Configuration.Internal;

namespace Lanlavik.ServiceModel.Configuration
{
    internal class SingleChannelConfigurationDeployment : CustomConfigurationDeployment
    {
        public SingleChannelConfigurationDeployment(ConfigurationDeployment configurationDeployment, Lanlavik.ServiceModel.Configuration.Internal.ProtocolType protocolType) :
                                              base(configurationDeployment, protocolType)
        {
        }

        internal override ContractBase CreateContract(string contractName, string implementationTypeName)
        {
            return new SingleChannelContract(contractName, implementationTypeName);
        }
    }
}
