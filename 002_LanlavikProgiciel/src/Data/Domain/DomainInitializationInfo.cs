using System.Runtime.Serialization;
using Lanlavik.Progiciel.Data.Licence;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Classe regroupant les informations preremplies pour l'initialisation du domaine.
    /// </summary>
    [DataContract]
    public class DomainInitializationInfo
    {
        /// <summary>
        /// Première licence acquise.
        /// </summary>
        [DataMember]
        public PurchasedLicence LicenceInfo { get; set; }

        [DataMember]
        public User DomainAdmin { get; set; }

        [DataMember]
        public DatabaseInitializationInfo DataBaseInitializationInfo { get; set; }

        /// <summary>
        /// The setter is internal, so only this assembly can set the mode, although deserialization
        /// still fills it.
        /// </summary>
        [DataMember]
        public DomainCreationResponse DomainCreationMode { get; internal set; }
    }
}
