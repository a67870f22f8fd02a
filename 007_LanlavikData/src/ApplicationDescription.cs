using System;
using System.Runtime.Serialization;
using Lanlavik.Data;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data
{
    /// <summary>
    /// Classe décrivant une application Le mot application désigne un élément indivisible.
    /// C'est un produit applicatif Initialisé.
    /// Il regroupe les DLLs en relation avec un contrat Les DLLs peuvent être partagées
    /// par plusieurs applications.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ApplicationDescription
    {
        #region Properties
        /// <summary>
        /// Obtient ou définit le nom de l'application.
        /// </summary>
        [DataMember]
        public string ApplicationName { get; set; }
        /// <summary>
        /// Obtient le chemin de l'application.
        /// </summary>
        [DataMember(Order = 14)]
        public string ApplicationPath { get; internal set; }
        /// <summary>
        /// Obtient ou définit le radical de l'application.
        /// </summary>
        [DataMember]
        public string ApplicationRadical { get; set; }
        /// <summary>
        /// Obtient ou définit la version de l'application.
        /// </summary>
        [DataMember]
        public string Version { get; set; }
        /// <summary>
        /// Obtient ou définit la version minimal de donnée supporté par l'application.
        /// </summary>
        [DataMember]
        public string VersionBaseMin { get; set; }
        /// <summary>
        /// Obtient ou définit la version maximal de donnée supporté par l'application.
        /// </summary>
        [DataMember]
        public string VersionBaseMax { get; set; }
        /// <summary>
        /// Obtient ou définit la version minimal du moteur d'activation supporté par l'application.
        /// </summary>
        [DataMember]
        public Version ActivationMinVersion { get; set; }
        /// <summary>
        /// Obtient ou définit la date d'expiration de l'application.
        /// </summary>
        [DataMember]
        public DateTime ExpiryDate { get; set; }
        /// <summary>
        /// Obtient ou définit le nom de l'application des correctifs.
        /// </summary>
        [DataMember]
        public string PatchApplicationName { get; set; }
        /// <summary>
        /// Obtient ou définit la version de synchronisation mobile de l'application.
        /// </summary>
        [DataMember]
        public string MobileSynchroVersion { get; set; }
        /// <summary>
        /// Obtient ou définit la version minimale de synchronisation mobile de l'application.
        /// </summary>
        [DataMember]
        public string MobileSynchroMinVersion { get; set; }
        /// <summary>
        /// Obtient ou définit la version maximale de synchronisation mobile de l'application.
        /// </summary>
        [DataMember]
        public string MobileSynchroMaxVersion { get; set; }
        /// <summary>
        /// Obtient ou définit le version de base actuelle de l'application.
        /// </summary>
        [DataMember]
        public string CurrentBaseVersion { get; set; }
        /// <summary>
        /// Obtient ou définit la culture de l'installeur.
        /// </summary>
        [DataMember(Order = 0)]
        public string SetupCulture { get; set; }
        /// <summary>
        /// Obtient ou définit le nom de l'application installée.
        /// </summary>
        [DataMember]
        public string SetupApplicationName { get; set; }
        /// <summary>
        /// Obtient ou définit la valeur indiquant si l'installeur est en mode hébergé.
        /// </summary>
        [DataMember(Order = 13)]
        public bool IsHosted { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ApplicationDescription" />.
        /// </summary>
        public ApplicationDescription()
        {
        }
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ApplicationDescription" />.
        /// </summary>
        /// <param name="applicationName">Le nom de l'application.</param>
        /// <param name="applicationPath">Le chemin de l'application.</param>
        public ApplicationDescription(string applicationName, string applicationPath)
        {
            // The path setter is internal, so outside this assembly a path can only be given
            // through this constructor.
            this.ApplicationPath = applicationPath;
            this.ApplicationName = applicationName;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Retourne une chaîne qui représente cette instance de la classe <see cref="ApplicationDescription"/>.
        /// </summary>
        /// <returns>Une chaîne qui représente cette instance de la classe <see cref="ApplicationDescription"/>.</returns>
        public override string ToString()
        {
            // Only Version and ApplicationName appear in the text; the other properties are left
            // out, so two instances can print the same string.
            return "ApplicationDescription: Version=" + this.Version + " ApplicationName=" + this.ApplicationName;
        }
        #endregion
    }
}
