namespace Lanlavik.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using Lanlavik.ServiceModel;
    using Lanlavik.ServiceModel.Configuration;

    /// <summary>
    /// Permet de surcharger l'adresse d'un contrat.
    /// </summary>
    public class OverloadContractAddress : IServiceProviderManagementWcfEvents
    {
        /// <summary>
        /// The contract name.
        /// </summary>
        private readonly string _contractName;

        /// <summary>
        /// The specific address contract.
        /// </summary>
        private readonly string _address;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverloadContractAddress"/> class.
        /// </summary>
        /// <param name="contractName">The specify contract name.</param>
        /// <param name="address">The specific contract address to overload.</param>
        public OverloadContractAddress(string contractName, string address)
        {
            _contractName = contractName;
            _address = address;
        }

        /// <summary>
        /// Overload Config file configuration.
        /// </summary>
        /// <param name="deploymentGroupConfiguration">The config file configuration loaded.</param>
        public void ClientConfigurationConfigLoading(IEnumerable<DeploymentGroupConfig> deploymentGroupConfiguration)
        {
            if (deploymentGroupConfiguration == null)
            {
                return;
            }

            foreach (DeploymentGroupConfig deploymentGroupConfig in deploymentGroupConfiguration)
            {
                foreach (var contract in deploymentGroupConfig.Contracts)
                {
                    // The configured WCF contract name is converted before comparison, unlike
                    // ContractNameOverloadMachineAddress, which compares the raw names.
                    string contractName = StandardContractsAndServicesHelper.GetContractNameFromWCFContract(contract);
                    if (string.Equals(contractName, _contractName, StringComparison.Ordinal))
                    {
                        // The last matching contract decides; all matches set the same address, so
                        // order does not matter.
                        deploymentGroupConfig.SpecificAddress = this._address;
                    }
                }
            }
        }

        public void UnhandledServiceException(UnhandledServiceException ex)
        {
            // rien a faire
        }
    }
}
