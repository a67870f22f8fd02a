using System.Runtime.Serialization;
using Lanlavik.Progiciel.Data.Licence;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Classe d'informations relatives à l'initialisation d'une base de données d'application.
    /// </summary>
    [DataContract]
    public class DatabaseInitializationInfo
    {
        /// <summary>
        /// Nom logique de la base de données.
        /// </summary>
        [DataMember]
        public string LogicalDataBaseName { get; set; }

        /// <summary>
        /// Renommer la base après initialisation.
        /// </summary>
        [DataMember]
        public bool RenameAfterInitialization { get; set; } 

        /// <summary>
        /// Source de donnée de la base de données de données (le serveur Sql).
        /// </summary>
        [DataMember]
        public string DataSource { get; set; }

        /// <summary>
        /// Provenance des scripts d'initialisation de la base de données.
        /// Sert à l'affectation de particularités dans les tables d'assemblages.
        /// </summary>
        [DataMember]
        public string DataSetLabel { get; set; }
    }
}
