namespace Lanlavik.ServiceModel
{
    using System.Collections.Generic;
    using Lanlavik.ServiceModel;

    /// <summary>
    /// Permet de surcharger l'adresse de base du contrat avec une autre.
    /// </summary>
    public class ContractNameOverloadMachineAddress : IServiceProviderManagementWcfEvents
    {
        /// <summary>
        /// The machiene address,.
        /// </summary>
        private readonly string _machineAddress = string.Empty;

        /// <summary>
        /// The contract name.
        /// </summary>
        private readonly string _contractName = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractNameOverloadMachineAddress"/> class.
        /// </summary>
        /// <param name="machineAddress">The specify machine address to overload.</param>
        /// <param name="contractName">The specify contract name to overload.</param>
        public ContractNameOverloadMachineAddress(string machineAddress, string contractName)
        {
            _machineAddress = machineAddress;
            _contractName = contractName;
        }

        /// <summary>
        /// Overload Config file configuration.
        /// </summary>
        /// <param name="deploymentGroupConfiguration">The config file configuration loaded.</param>
        public void ClientConfigurationConfigLoading(IEnumerable<DeploymentGroupConfig> deploymentGroupConfiguration)
        {
            // A null configuration leaves everything unchanged.
            if (deploymentGroupConfiguration != null)
            {
                // je boucle sur tout s'il y a des endpoints qui referencent le contract
                foreach (DeploymentGroupConfig deploymentGroupConfig in deploymentGroupConfiguration)
                {
                    foreach (var contract in deploymentGroupConfig.Contracts)
                    {
                        // Contract names are compared exactly as stored, case-sensitive, with no
                        // conversion from the WCF contract name.
                        if (contract == this._contractName)
                        {
                            // je surcharge la meme adresse machine que l'adresse avec le bon contrat
                            deploymentGroupConfig.MachineAddress = this._machineAddress;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Required by the events interface; this overload only acts while configuration loads.
        /// </summary>
        public void UnhandledServiceException(UnhandledServiceException ex)
        {
            // rien a faire
        }
    }
}
