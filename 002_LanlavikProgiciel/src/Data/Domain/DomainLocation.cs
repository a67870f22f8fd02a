using System.Globalization;
using System.Runtime.Serialization;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Représente l'adresse logique d'un domaine d'application sur un serveur de base de données
    /// </summary>
    [DataContract]
    public class DomainLocation : DomainDescription
    {
        /// <summary>
        /// Label du jeu de donnée
        /// </summary>
        [Key]
        public string DataSetLabel
        {
            get
            {
                // Read from the extended properties on every access; when the key is missing the
                // result is empty, not null.
                if (BaseExtendedProperties != null && BaseExtendedProperties.ExtendedProperties.ContainsKey("DataSetLabel"))
                    return BaseExtendedProperties.ExtendedProperties["DataSetLabel"].ToString();
                else return string.Empty;
            }
        }

        /// <summary>
        /// La version de la base.
        /// </summary>
        public string VersionBase
        {
            get
            {
                if (BaseExtendedProperties != null && BaseExtendedProperties.ExtendedProperties.ContainsKey("VersionBase"))
                    return BaseExtendedProperties.ExtendedProperties["VersionBase"].ToString();
                else return string.Empty; 
            }
        }

        /// <summary>
        /// Nom du serveur SQL présentant le domaine
        /// </summary>
        [DataMember]
        public string DataSource { get; set; }

        /// <summary>
        /// Nom de la base de données dans laquelle est défini le domaine
        /// </summary>
        private string _databaseName = string.Empty;

        /// <summary>
        /// When BaseExtendedProperties is present it takes precedence over the name set through the
        /// internal setter.
        /// </summary>
        public string DataBaseName
        {
            get
            {
				if (BaseExtendedProperties != null)
				{
					return BaseExtendedProperties.DataBaseName;
				}
				else
				{
					return _databaseName;
				}
			}
			// Not a DataMember; the name only crosses the wire inside BaseExtendedProperties.
			internal set
			{
				_databaseName = value;
			}
		}

		///<summary>Aire de cloisonnement de la base</summary>
        [DataMember]
        public BaseExtendedProperties BaseExtendedProperties { get; set; }

        /// <summary>
        /// Etat de la base du domaine
        /// </summary>
        [DataMember]
        public DataBaseState DataBaseState { get; set; }

        public override string ToString()
        {
            // Same text as DomainDescription.ToString; DataSource and the database name are not
            // shown.
            return "DomainInfo: Id=" + this.Id.ToString(CultureInfo.InvariantCulture)
                                            + " Name=" + this.Name;
        }
    }
}
