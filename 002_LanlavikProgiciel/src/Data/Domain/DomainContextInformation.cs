using System.Runtime.Serialization;
using System.Diagnostics;
using Lanlavik.Data;
using Lanlavik.Progiciel.Data.Startup;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Information de domaine passée au client lors de l'authentification
    /// </summary>
    [DataContract]
    [DebuggerDisplay("{GetType().Name} : DomainId={DomainId} - Name={DomainLocation.Name}}")]
    public class DomainContextInformation
    {
        /// <summary>
        /// Information de localisation du domaine
        /// </summary>
        [DataMember]
        public DomainLocation DomainLocation { get; set; }
        
        /// <summary>
        /// Identifiant client (nomenclature)
        /// </summary>
        [DataMember, Key]
        public string ClientId { get; set; }

        /// <summary>
        /// Identifiant du domaine (société)
        /// </summary>
        [Key]
        public int DomainId
        {
            // Derived and not a DataMember: it is rebuilt from DomainLocation after
            // deserialization, and -1 means no location.
            get
            {
                if (DomainLocation != null)
                    return DomainLocation.Id;
                else
                    return -1;
            }
        }

        /// <summary>
        /// Label du jeu de donnée
        /// </summary>
        [Key]
        public string DataSetLabel
        {
            // An empty string rather than null when no location is set, so key comparisons never
            // see null from here.
            get
            {
                if (DomainLocation != null)
                    return DomainLocation.DataSetLabel;
                else
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Le libellé personnalisé de l'application.
        /// </summary>
        [DataMember]
        public string CustomLabel { get; set; }

        /// <summary>
        /// Informations sur les méthodes d'authentification disponibles
        /// </summary>
        [DataMember]
        public AuthenticationModes AuthenticationModes { get; set; }
    }
}
