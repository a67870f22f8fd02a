/*
 * Static helpers that trim an endpoint address to its base, map its URI scheme to a
 * ConfigurationType, and decide whether an endpoint is persistent.
 */
#region using directives

using System;
using Lanlavik.Configuration;
using Lanlavik.ServiceModel;

#endregion

namespace Lanlavik.ServiceModel.Configuration
{
    internal class ConfigHelper
    {
        internal static string ConvertAddressToBaseAddress(string address)
        {
            int pos = 0;
            for (int i = 0; i < 4; i++)
            {
                pos = address.IndexOf("/", (pos + 1), StringComparison.Ordinal);
                if (pos == -1)
                    break;
            }

            if (pos != -1)
            {
                return address.Remove(pos);
            }
            else
            {
                int begin = 0;

                begin = address.LastIndexOf("://", StringComparison.OrdinalIgnoreCase) + 3;
                if (begin == -1)
                    begin = 0;
                int last = address.LastIndexOf('/');
                if (last == -1 || last == (begin - 1))
                    return address;
                else
                    return address.Remove(last);
            }
        }

        internal static ConfigurationType ConvertAddressToConfigType(string address)
        {
            // new Uri throws on a relative or malformed address, and an unlisted scheme raises
            // ArgumentException.
            Uri uri = new Uri(address);
            switch (uri.Scheme)
            {
                case "net.pipe":
                    return ConfigurationType.Local;
                case "net.tcp":
                    return ConfigurationType.Reseau;
                case "http":
                case "https":
                    return ConfigurationType.FAH;
                default:
                    throw new ArgumentException("ConvertAddressToConfigType : Unknow Scheme");
            }
        }

        internal static bool IsPersistentService(string endpointElementName)
        {
            bool b_isPersistent = false;
            //Permet de savoir si Persistent.... on recupère la 3ème partie de la chaine récupérée
            b_isPersistent = StringHelper.ExtractWord(3, endpointElementName, "_") == "persistent";
            // The global switch overrides the name test.
            if (IsAllServiceEndPointForcePersistent())
            {
                b_isPersistent = true;
            }
            return b_isPersistent;
        }

        internal static bool IsAllServiceEndPointForcePersistent()
        {
            // An unset switch counts as false.
            if (SetupParameters.Default.Service.ForcePersistentServiceEndpoints.HasValue && SetupParameters.Default.Service.ForcePersistentServiceEndpoints.Value) return true;
            else return false;
        }
    }
}
