using System;
using System.Collections.Generic;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel;

namespace Lanlavik.ServiceModel.Runtime
{
    /// <summary>
    /// Holds a single callback; a new registration replaces the previous one.
    /// </summary>
    internal static class ServiceParametersBaseExtension
    {
        private static Action<ServiceParametersBase, IEnumerable<DeploymentGroupConfig>> _clientConfigurationConfigLoadingAction;

        /// <summary>
        /// Register the action to do when Client Configurations are loaded
        /// </summary>
        /// <param name="action"></param>
        internal static void RegisterClientConfigurationConfigLoadingAction(Action<ServiceParametersBase, IEnumerable<DeploymentGroupConfig>> action)
        {
            _clientConfigurationConfigLoadingAction = action;
        }

        /// <summary>
        /// launched when Client Configurations are loaded
        /// </summary>
        /// <param name="serviceParameters">this</param>
        /// <param name="deploymentGroupConfiguration">Client Configurations</param>
        internal static void ClientConfigurationConfigLoading(this ServiceParametersBase serviceParameters, IEnumerable<DeploymentGroupConfig> deploymentGroupConfiguration)
        {
            // Without a registered action, loading client configurations does nothing.
            if (_clientConfigurationConfigLoadingAction != null)
            {
                _clientConfigurationConfigLoadingAction(serviceParameters, deploymentGroupConfiguration);
            }
        }
    }
}
