namespace Lanlavik.Progiciel.Deployment
{
    using Lanlavik.Data.Deployment;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Descriptif d'un package
    /// </summary>
    public class SetupDescriptionInfo
    {
        /// <summary>
        /// Descriptif du package
        /// </summary>
        public SetupDescription Description { get; set; }

        /// <summary>
        /// Descriptif de l'emplacement
        /// </summary>
        public SetupFileLocation FileLocationInfo { get; set; }

        /// <summary>
        /// Chemin d'accès au programme d'installation
        /// </summary>
        public string ExecutablePath { get; set; }

        /// <summary>
        /// Options de déploiement
        /// </summary>
        public string Options { get; set; }

        /// <summary>
        /// Indique s'il s'agit d'un carrier de patches
        /// </summary>
        public bool IsPatchCarrier { get { return Description != null ? Description.PackageDataType == SetupPackageType.PatchesCarrier && this.PackagesDescriptions.Any() : false; } }

        /// <summary>
        /// Descriptions des packages internes
        /// </summary>
        public List<SetupDescriptionInfo> PackagesDescriptions { get { return _packagesDescriptions; } }
        /// <summary>
        /// The list is created once and is read-only by reference. Callers fill it in place and
        /// cannot replace it.
        /// </summary>
        private readonly List<SetupDescriptionInfo> _packagesDescriptions = new List<SetupDescriptionInfo>();
    }

    /// <summary>
    /// Parametrage de descriptif du package
    /// </summary>
    public class SetupFileLocation
    {
        /// <summary>
        /// Adresse de stockage du package
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Protocol d'acces
        /// </summary>
        public FileTransferProtocol Protocol { get; set; }

        /// <summary>
        /// An explicit parameterless constructor, so the object can be built with no arguments.
        /// </summary>
        public SetupFileLocation()
        {
        }
    }

}
