/*
 * Configuration deployment for the WCFStandard protocol. It differs from the base deployment only
 * in the contracts it creates, which are StandardContract objects built from the contract name and
 * implementation type name.
 */
using Lanlavik.ServiceModel.Configuration.Internal;

namespace Lanlavik.ServiceModel.Configuration
{
    public class WcfStandardConfigurationDeployment : CustomConfigurationDeployment
    {
        public WcfStandardConfigurationDeployment(ConfigurationDeployment configurationDeployment,
            ProtocolType protocolType) : base(configurationDeployment, protocolType)
        {
        }

        internal override ContractBase CreateContract(string contractName, string implementationTypeName)
        {
            return new StandardContract(contractName, implementationTypeName);
        }
    }
}
