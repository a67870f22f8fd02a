/*
 * Reads required values by key from the client and service sections of the setup parameters. A
 * value that casts to a null or empty string throws AppConfigKeyNotExistException, so callers get
 * either non-empty text or an exception.
 */
using System.ServiceModel;

using Lanlavik.Diagnostics;
using Lanlavik.Configuration;

using Lanlavik.ServiceModel;


namespace Lanlavik.ServiceModel.Configuration.Internal
{
    internal static class ParamsServicesHelper
    {
        internal static string GetClientKey(string keyName)
        {
            string stringValue = string.Empty;

            // Using as means a value that is not a string becomes null, and it is then rejected
            // below.
            stringValue = SetupParameters.Default.Client[keyName] as string;

            if (string.IsNullOrEmpty(stringValue))
            {
                throw new AppConfigKeyNotExistException("La Clé " + keyName + " dans le fichier Parameter.Setup.config (Client) n'as pas de valeur ou n'existe pas.");
            }

            return stringValue;
        }

        internal static string GetServerKey(string keyName)
        {
            string stringValue = string.Empty;

            stringValue = SetupParameters.Default.Service[keyName] as string;

            if (string.IsNullOrEmpty(stringValue))
            {
                throw new AppConfigKeyNotExistException("La Clé " + keyName + " dans le fichier Parameter.Setup.config (Server) n'as pas de valeur ou n'existe pas.");
            }

            return stringValue;
        }
    }
}
