/*
 * Read-only view of loaded configuration: deployment configurations, plus behaviors and
 * application parameters keyed by name, include file references, and two flags that force
 * non-secure service or client endpoints.
 */
using System.Collections.Generic;

namespace Lanlavik.ServiceModel.Configuration
{
    internal interface IConfigurationReader
    {
        IEnumerable<DeploymentConfiguration> DeploymentConfigurationCollection { get; }
        Dictionary<string, ServiceBehavior> ServiceBehaviorCollection { get; }
        Dictionary<string, ApplicationParameter> ApplicationParameterCollection { get; }
        List<IncludeRef> PathIncludeFiles { get; }
        bool ForceNonSecureServiceEndpoints { get; }
        bool ForceNonSecureClientEndpoints { get; }
    }
}
