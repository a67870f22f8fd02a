using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Lanlavik.Data.Deployment;

namespace Lanlavik.Progiciel.Deployment
{
    /// <summary>
    /// liste des messages d'erreurs
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "Lanlavik.Progiciel.Deployment.Patch.Utils")]
    public class PatchErrorItem
    {
        /// <summary>
        /// Chemin de l'application
        /// </summary>
        [XmlElement]
        [DataMember]
        public string ApplicationPath { get; set; }

        /// <summary>
        /// Nom de l'application
        /// </summary>
        [XmlElement]
        [DataMember]
        public string ApplicationName { get; set; }

        /// <summary>
        /// Version de l'application
        /// </summary>
        [XmlElement]
        [DataMember]
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Message de l'erreur
        /// </summary>
        [XmlElement]
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Horodatage date/heure de l'erreur
        /// </summary>
        [XmlElement]
        [DataMember]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// numéro de la révision du client
        /// </summary>
        [XmlElement]
        [DataMember]
        public int ClientRevision { get; set; }

        /// <summary>
        /// numéro de la révision du service
        /// </summary>
        [XmlElement]
        [DataMember]
        public int ServiceRevision { get; set; }

        /// <summary>
        /// Type d'erreur
        /// </summary>
        [XmlElement]
        [DataMember]
        public PatchErrorType ErrorType { get; set; }

        /// <summary>
        /// indique s'il y a une installation programmée sur le poste de travail
        /// </summary>
        [XmlElement]
        [DataMember]
        public bool IsScheduledInstallation { get; set; }

        /// <summary>
        /// Every member carries both XmlElement and DataMember, so either serializer reads and
        /// writes the same set of fields.
        /// </summary>
        [XmlElement]
        [DataMember]
        public bool IsFresh { get; set; }
    }
}
