/*
 * Searches a nested configuration tree of deployment groups, their service groups and their
 * contracts for the contract whose type name equals a given interface full name, and returns the
 * first hit or null.
 */
namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    using Configuration;
    using System;

    internal static class DeploymentGroupDictionaryExtensions
    {
        /// <summary>
        /// Null dictionaries, groups, collections and entries are skipped rather than raising, so a
        /// partly filled configuration is still searched. The result is null when nothing matches,
        /// including for a null or empty tree.
        /// </summary>
        internal static ContractBase FindContract(this DeploymentGroupDictionary deploymentGroups, string interfaceTypeFullName)
        {
            ContractBase contractFound = null;
            if (deploymentGroups != null)
            {
                foreach (String deploymentGroupKey in deploymentGroups.Keys)
                {
                    DeploymentGroup currentDeploymentGroup = deploymentGroups[deploymentGroupKey];
                    if (currentDeploymentGroup != null && currentDeploymentGroup.ServiceGroupCollection != null)
                    {
                        foreach (String serviceGroupKey in currentDeploymentGroup.ServiceGroupCollection.Keys)
                        {
                            ServiceGroup currentServiceGroup = currentDeploymentGroup.ServiceGroupCollection[serviceGroupKey];
                            if (currentServiceGroup != null && currentServiceGroup.ContractCollection != null)
                            {
                                foreach (String contractKey in currentServiceGroup.ContractCollection.Keys)
                                {
                                    ContractBase foundcontractBase = currentServiceGroup.ContractCollection[contractKey];
                                    if (foundcontractBase != null)
                                    {
                                        String currentContractTypeFullName = foundcontractBase.Name;
                                        // A StandardContract is matched on its OriginalName
                                        // instead of its Name; any other ContractBase is matched
                                        // on Name.
                                        StandardContract standardContract = foundcontractBase as StandardContract;
                                        if (standardContract != null)
                                        {
                                            currentContractTypeFullName = standardContract.OriginalName;
                                        }
                                        // The comparison is exact and case-sensitive. If two
                                        // contracts share a name, the one met first in dictionary
                                        // enumeration order wins.
                                        if (currentContractTypeFullName == interfaceTypeFullName)
                                        {
                                            contractFound = foundcontractBase;
                                            break;
                                        }
                                    }
                                }
                                // The inner break leaves only the contract loop, so this check and
                                // the one below carry the stop out through the service-group and
                                // deployment-group loops.
                                if (contractFound != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    if (contractFound != null)
                    {
                        break;
                    }
                }
            }
            return contractFound;
        }
    }
}
