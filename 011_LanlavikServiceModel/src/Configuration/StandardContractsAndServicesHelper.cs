using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lanlavik.ServiceModel.Configuration.Internal;

namespace Lanlavik.ServiceModel.Configuration
{
    internal static class StandardContractsAndServicesHelper
    {
        internal const string WCFContractNameSuffix = "Dynamic_ForWCF";
        internal const string ProxySuffix = "_Adapter";

        internal static bool IsStandardContract(string contractName)
        {
            // False when no explorer is registered for the standard protocol.
            CustomContractsAndServicesExplorer ser = ContractsAndServicesExplorer.Instance[ProtocolType.WCFStandard];
            return ser?.ContractTypes.Any(type => type.FullName == contractName) ?? false;
        }
        
        /// <summary>
        /// Est-ce un nom de contrat WCF d'un contrat standard ?
        /// </summary>
        /// <param name="contractName"></param>
        /// <returns></returns>
        internal static bool IsWCFNameOfStandardContract(string contractName)
        {
            // True only when the name ends with the WCF suffix, since only then does stripping
            // change it.
            return contractName != GetContractNameFromWCFContract(contractName);
        }
        
        /// <summary>
        /// Calcul du nom de contrat sans le suffixe de WCF s'il existe
        /// </summary>
        /// <param name="wcfContractName"></param>
        internal static string GetContractNameFromWCFContract(string wcfContractName)
        {
            string contractName = wcfContractName;
            if (wcfContractName.EndsWith(WCFContractNameSuffix, StringComparison.Ordinal))
            {
                // Only the trailing suffix is removed; an earlier occurrence inside the name is
                // kept.
                contractName = Lanlavik.StringHelper.ReplaceLast(wcfContractName, WCFContractNameSuffix, "");
            }
            return contractName;
        }

        /// <summary>
        /// Calcul le nom de contrat en ajoutant le suffixe de WCF
        /// </summary>
        /// <param name="contractName"></param>
        internal static string GetWCFContractName(string contractName, bool isFullName = true)
        {
            // When isFullName is false the namespace is dropped from the returned name, but the
            // standard contract lookup still uses the name as given.
            string contractNameWithoutNamespace = isFullName ? contractName : contractName.Substring(contractName.LastIndexOf('.') + 1);
            if (IsStandardContract(contractName))
            {
                return contractNameWithoutNamespace + WCFContractNameSuffix;
            }
            else
            {
                return contractNameWithoutNamespace;
            }
        }

        /// <summary>
        /// Renvoi le nom du proxy pour cette DLL d'après le nom du service
        /// </summary>
        /// <param name="contractName">Nom au format WCF ou non du contrat dont on souhaite le proxy</param>
        /// <param name="isFullName">contractName est un nom complet</param>
        /// <returns>Nom du proxy qui pourra être utilisé avec la méthode Utilitaires.IConfigurationProvider.GetFactoryPath()</returns>
        internal static string GetWCFProxyName(string contractName, bool isFullName = true)
        {
            string real = GetContractNameFromWCFContract(contractName);
            if (IsStandardContract(real))
            {
                string name = real.Substring(real.LastIndexOf('.') + 1);
                string namespaceOnly = real.Substring(0, real.LastIndexOf('.') + 1);

                // Only a leading "I" is removed: "Ns.IFoo" gives "Ns.FooDynamic_ForWCF_Adapter";
                // the suffix is not added twice.
                string nomSansI = name.StartsWith("I", StringComparison.Ordinal) ? name.Remove(0, 1) : name;
                string fixedName = nomSansI.EndsWith(WCFContractNameSuffix, StringComparison.Ordinal) ? nomSansI : (nomSansI + WCFContractNameSuffix);
                string finalName = fixedName + ProxySuffix;
                if (isFullName)
                {
                    finalName = namespaceOnly + finalName;
                }
                return finalName;
            }
            else
            {
                // Non-standard contracts keep the name as passed, WCF suffix included, plus
                // "_Proxy".
                return contractName + "_Proxy";
            }
        }

        /// <summary>
        /// Renvoi le nom du proxy pour cette DLL d'après le nom du service
        /// </summary>
        /// <param name="contractName">Nom au format WCF ou non du contrat dont on souhaite le proxy</param>
        /// <param name="isFullName">contractName est un nom complet</param>
        /// <returns>Nom du proxy qui pourra être utilisé avec la méthode Utilitaires.IConfigurationProvider.GetFactoryPath()</returns>
        internal static string GetImplementationProxyName(string contractName, bool isFullName = true)
        {
            string real = GetContractNameFromWCFContract(contractName);
            if (IsStandardContract(real))
            {
                return BuildImplementationProxyName(real, isFullName);
            }
            else
            {
                return contractName + "_Proxy";
            }
        }

        ///<inheritdoc cref="GetImplementationProxyName"/>
        internal static string BuildImplementationProxyName(string standardContractName, bool isFullName = true)
        {
            // With no dot, LastIndexOf gives -1, so the name is the whole string and the namespace
            // is empty.
            string name = standardContractName.Substring(standardContractName.LastIndexOf('.') + 1);
            string namespaceOnly = standardContractName.Substring(0, standardContractName.LastIndexOf('.') + 1);

            string nomSansI = name.StartsWith("I", StringComparison.Ordinal) ? name.Remove(0, 1) : name;

            string fixedName = nomSansI + ProxySuffix;
            if (isFullName)
            {
                fixedName = namespaceOnly + fixedName;
            }
            return fixedName;
        }

        /// <summary>
        /// Est-ce une assembly de contrat standard ?
        /// </summary>
        internal static bool IsContractAssembly(Assembly assembly)
        {
            IList<CustomAttributeData> attributes = assembly.GetCustomAttributesData();
            // Compared by type full name, not type identity, so the attribute matches even when it
            // comes from another loaded copy of its assembly.
            CustomAttributeData contractAssemblyAttribute = attributes
                .FirstOrDefault(attribute =>
                    string.Equals(attribute.Constructor.DeclaringType.FullName,
                        typeof(AssemblyStandardContractsAttribute).FullName,
                        StringComparison.Ordinal));
            return contractAssemblyAttribute != null;
        }

        internal static bool IsStandardProxyName(string typeName)
        {
            // Case-insensitive, unlike the ordinal checks used when the names are built.
            return typeName.EndsWith("Dynamic_ForWCF_Adapter", StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsStandardStubName(string typeName)
        {
            // A stub is an "_Adapter" name without the WCF suffix, so proxy and stub names never
            // overlap.
            return typeName.EndsWith(ProxySuffix, StringComparison.OrdinalIgnoreCase)
                && !IsStandardProxyName(typeName);
        }
    }
}
