using System;
using System.Linq;
using System.Runtime.Serialization;
using Lanlavik.Platform;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Provides compatibility with old client that expects OS version to be exacly 3 parts number followed by decimal separator.
    /// </summary>
    public static class ExtendedOSHelper
    {
        /// <summary>
        /// Crée infos OS.
        /// </summary>
        public static OSInformation CurrentOSInfo
        {
            get
            {
                return new OSInformation
                {
                    NumVersion = Environment.OSVersion.Version.ToString(),
                    Platform = OSHelper.Platform,
                    ServicePack = OSHelper.ServicePack,
                    IsServerOS = OSHelper.GetOSProductType() > 1
                };
            }
        }

        /// <summary>
        /// Returns 4 elements version to be used as a placeholder of OSVersions list
        /// </summary>
        /// <param name="infos">OSInformations.</param>
        /// <returns>Versions to be used as a placeholder of OSVersions count number
        /// takes into account a service pack and server os flag
        /// <example>
        /// <para>Windows XP server</para>
        /// <para>Version: 5.1.2600 - OSVersions: 5.1.2600.2 - GetCustomNumberVersion: 5.1.0.1</para>
        /// </example>
        /// </returns>
        public static string GetCustomNumberVersion(OSInformation infos)
        {
            // Needs at least two dot-separated parts, or components[1] throws; parts after the
            // second are dropped.
            string[] components = infos.NumVersion.Split(new char[] { '.' });
            string sp = "0";

            if (!string.IsNullOrEmpty(infos.ServicePack))
            {
                // Keeps only the last character of the service pack text, e.g. "Service Pack 2"
                // becomes "2". A service pack numbered 10 or higher would give "0".
                sp = infos.ServicePack.Last().ToString();
            }

            string server = infos.IsServerOS ? "1" : "0";

            // The result is major.minor.server.sp. For example, 6.1.7601 with service pack
            // "Service Pack 1" on a server gives 6.1.1.1.
            return string.Join(
                ".", 
                new string[] 
                {
                    components[0],
                    components[1],
                    server,
                    sp
                });
        }
    }

    /// <summary>
    /// Informations de l'OS.
    /// </summary>
    [DataContract]
    public class OSInformation
    {
        private string _numVersion;
        private OSPlatformEnum _platform;
        private string _servicePack;
        private bool _isServerOS;

        /// <summary>
        /// Gets or sets nombre de version.
        /// </summary>
        [DataMember]
        public string NumVersion
        {
            get
            {
                return _numVersion;
            }

            set
            {
                _numVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets platforme (32/64 Bits).
        /// </summary>
        [DataMember]
        public OSPlatformEnum Platform
        {
            get
            {
                return _platform;
            }

            set
            {
                _platform = value;
            }
        }

        /// <summary>
        /// Gets or sets service pack.
        /// </summary>
        [DataMember]
        public string ServicePack
        {
            get
            {
                return _servicePack;
            }

            set
            {
                _servicePack = value;
            }
        }

        /// <summary>
        /// Gets or sets value.
        /// </summary>
        [DataMember]
        public bool IsServerOS
        {
            get
            {
                return _isServerOS;
            }

            set
            {
                _isServerOS = value;
            }
        }
    }
}
