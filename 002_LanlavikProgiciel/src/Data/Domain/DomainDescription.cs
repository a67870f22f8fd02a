using System.Runtime.Serialization;
using Lanlavik.Data;
using System.Globalization;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Représente un domaine d'application sur un serveur de base de données
    /// </summary>
    [DataContract]
    public class DomainDescription
    {
        /// <summary>
        /// Initializes a new instance of the DomainDescription class
        /// </summary>
        public DomainDescription()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DomainDescription class
        /// </summary>
        public DomainDescription(int domainId)
        {
            // Only sets the id; Name and ProviderClientId stay null.
            this.Id = domainId;
        }

        /// <summary>
        /// Identifiant numerique
        /// </summary>
        [DataMember, Key]
        public int Id { get; set; }

        /// <summary>
        /// Nom du domaine
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Identifiant du client au sein du service proposant l'authentification
        /// </summary>
        [DataMember]
        public string ProviderClientId { get; set; }

        public override string ToString()
		{
			// The invariant culture keeps the id text the same on every machine; a null Name gives
			// "Name=" with nothing after it.
			return "DomainInfo: Id=" + this.Id.ToString(CultureInfo.InvariantCulture)
											+ " Name=" + this.Name;
		}
	}
}
