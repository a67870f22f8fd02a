namespace Lanlavik.ServiceModel
{
    using System.Collections.Generic;
    using System.ServiceModel.Configuration;
    using Lanlavik.ServiceModel;

    /// <summary>
    /// Permet de surcharger l'adresse d'un deployment group.
    /// </summary>
    internal class DeploymentGroupdOverloadAddress : IServiceProviderManagementWcfEvents
    {
        /// <summary>
        /// The deployment group name.
        /// </summary>
        private readonly string _deploymentGroupName;

        /// <summary>
        /// The address to overload.
        /// </summary>
        private readonly string _address;

        /// <summary>
        /// name of parameter to overload.
        /// </summary>
        private readonly string _parameterName;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentGroupdOverloadAddress" /> class.
        /// </summary>
        /// <param name="deploymentGroupName">Nom du deployment group.</param>
        /// <param name="address">The address to overload.</param>
        public DeploymentGroupdOverloadAddress(string deploymentGroupName, string address)
            : this(deploymentGroupName, address, null)
        {
            // nothing to do
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentGroupdOverloadAddress" /> class.
        /// </summary>
        /// <param name="deploymentGroupName">Nom du deployment group.</param>
        /// <param name="address">The address to overload.</param>
        /// <param name="parameterName">The parameter name.</param>
        public DeploymentGroupdOverloadAddress(string deploymentGroupName, string address, string parameterName)
        {
            this._address = address;
            this._parameterName = parameterName;
            this._deploymentGroupName = deploymentGroupName;
        }

        public void ClientConfigurationConfigLoading(IEnumerable<DeploymentGroupConfig> deploymentGroupConfiguration)
        {
            // Unlike the other overloads, a null configuration throws here.
            foreach (DeploymentGroupConfig deploymentGroupConfig in deploymentGroupConfiguration)
            {
                // je surcharge la bonne adresse
                if (deploymentGroupConfig.Name == this._deploymentGroupName)
                {
                    // Setting the specific address makes UpdateEndPointElementsAddresses ignore
                    // machine address, application name and version for this group.
                    deploymentGroupConfig.SpecificAddress = this._address;

                    // si il y a un parametre je surcharge
                    if (!string.IsNullOrEmpty(this._parameterName))
                    {
                        foreach (ChannelEndpointElement element in deploymentGroupConfig.EndPointElements)
                        {
                            // Every endpoint of the group is switched to the named binding
                            // configuration.
                            element.BindingConfiguration = this._parameterName;
                        }
                    }
                }
            }
        }

        public void UnhandledServiceException(UnhandledServiceException unhandledServiceException)
        {
            // rien à faire
        }
    }
}
