using System.Collections.Generic;

namespace Lanlavik.ServiceModel
{
    /// <summary>Management events of a service provider that uses WCF: told when the client configuration is loaded.</summary>
    public interface IServiceProviderManagementWcfEvents : IServiceProviderManagementEvents
    {
        void ClientConfigurationConfigLoading(IEnumerable<DeploymentGroupConfig> deploymentGroupConfiguration);
    }
}
