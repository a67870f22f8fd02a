/*
 * Records which contract names have been added for a combination of application name, external
 * context and configuration type, so callers can later ask whether a contract was already added
 * for that combination. The combination becomes one string key that maps to a set of contract
 * names; Add creates the set on first use, and Contain checks both the key and the name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lanlavik.ServiceModel.Configuration;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    internal class ApplicationDirectoryCache
    {
        private Dictionary<string, HashSet<string>> _cacheExternalContractAppDirectory = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Joins each context property value's ToString with ";" and then the application name and
        /// config type. For values "A" and "B", application "App" and type X, the key is
        /// "A;B;App;X". Property names are not part of the key, and the order follows how
        /// Properties.Values enumerates.
        /// </summary>
        private static string GetKey(string applicationName, ExternalContextBase externalContext, ConfigurationType configType)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var item in externalContext.Properties.Values)
            {
                builder.Append(item.ToString());
                builder.Append(";");
            }
            builder.Append(applicationName);
            builder.Append(";");
            builder.Append(configType);

            return builder.ToString();
        }

        public void Add(string contractName, string applicationName, ExternalContextBase externalContext, ConfigurationType configType)
        {
            string keyAplication = GetKey(applicationName, externalContext, configType);
            if (!_cacheExternalContractAppDirectory.ContainsKey(keyAplication))
            {
                _cacheExternalContractAppDirectory.Add(keyAplication, new HashSet<string>());
            }
            if (!_cacheExternalContractAppDirectory[keyAplication].Contains(contractName))
            {
                _cacheExternalContractAppDirectory[keyAplication].Add(contractName);
            }
        }

        public bool Contain(string contractName, string applicationName, ExternalContextBase externalContext, ConfigurationType configType)
        {
            string keyAplication = GetKey(applicationName, externalContext, configType);
            // Contain returns false for an unknown key without adding an entry, so lookups never
            // grow the dictionary.
            return (_cacheExternalContractAppDirectory.ContainsKey(keyAplication)) && (_cacheExternalContractAppDirectory[keyAplication].Contains(contractName));
        }
    }
}
