/*
 * Searches a three-level configuration tree for the first contract whose name equals the given
 * interface full name. The levels are deployment groups, their service groups and then those
 * groups' contracts. A StandardContract is matched by its OriginalName and any other contract by
 * its Name. Null dictionaries, collections and entries are skipped at every level, and null comes
 * back when nothing matches.
 */
using Lanlavik.ServiceModel.Configuration;

namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    /// Extensions for DeploymentGroupDictionary class
    /// </summary>
    internal static class DeploymentGroupDictionaryExtensions
    {
        /// <summary>
        /// Find the contract Endpoint with the fullname of the interface (original name)
        /// </summary>
        /// <param name="deploymentGroups">this</param>
        /// <param name="interfaceTypeFullName">fullname of the interface</param>
        /// <returns>The contract found</returns>
        internal static ContractBase FindContract(this DeploymentGroupDictionary deploymentGroups, string interfaceTypeFullName)
        {
            // Stays null until a match is found; the checks after each inner loop also read it to
            // decide whether to stop the outer loops.
            ContractBase resultContract = null;

            // Parcours des DeploymentGroups
            if (deploymentGroups != null)
            {
                // Groups are visited in the dictionary's key enumeration order, so with several
                // matches the first one reached in that order wins.
                foreach (string deploymentGroupKey in deploymentGroups.Keys)
                {
                    DeploymentGroup deploymentGroup = deploymentGroups[deploymentGroupKey];
                    if (deploymentGroup != null)
                    {
                        // Parcours des service groups
                        if (deploymentGroup.ServiceGroupCollection != null)
                        {
                            foreach (string serviceGroupKey in deploymentGroup.ServiceGroupCollection.Keys)
                            {
                                ServiceGroup serviceGroup = deploymentGroup.ServiceGroupCollection[serviceGroupKey];
                                if (serviceGroup != null)
                                {
                                    // Parcours des contract
                                    if (serviceGroup.ContractCollection != null)
                                    {
                                        foreach (string contractKey in serviceGroup.ContractCollection.Keys)
                                        {
                                            ContractBase contract = serviceGroup.ContractCollection[contractKey];
                                            if (contract != null)
                                            {
                                                // *********** Recherche de la super interface original =>
                                                // *********** c'est le points d'entrée unique des services
                                                // Cas d'un contrat standard
                                                string contractName = contract.Name;
                                                // Only standard contracts are compared by
                                                // OriginalName; any other ContractBase keeps the
                                                // Name read just above.
                                                StandardContract standardContract = contract as StandardContract;
                                                if (standardContract != null)
                                                {
                                                    // The comparison below uses string ==, which is
                                                    // ordinal and case-sensitive, so "A.IFoo" does not
                                                    // match "a.IFoo".
                                                    contractName = standardContract.OriginalName;
                                                }

                                                // Comparaison du nom de l'interface
                                                if (contractName == interfaceTypeFullName)
                                                {
                                                    resultContract = contract;
                                                    // This break leaves only the contract loop; the two
                                                    // checks below carry the stop up through the service
                                                    // group and deployment group loops.
                                                    break;
                                                }
                                            }
                                        }
                                        if (resultContract != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (resultContract != null)
                        {
                            break;
                        }
                    }
                }
            }

            // Returns either the matching contract or null.
            return resultContract;
        }
    }
}
