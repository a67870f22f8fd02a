using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Informations collectées en mode Trace de la solution Web
    /// </summary>
    [DataContractAttribute]
    public class SqlTrace
    {
        /// <summary>
        /// Obtient ou définit si la requête est en cours d'exécution
        /// </summary>
        /// <value>
        /// 	<c>true</c> si la requête est en cours d'exécution; sinon, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsRunning { get; set; }

        /// <summary>
        /// Obtient ou définit le coût estimé par le serveur SQL pour exécuter la requête
        /// </summary>
        /// <value>
        /// Coût estimé par le serveur SQL pour exécuter la requête
        /// </value>
        [DataMember]
        public double EstimatedCost { get; set; }

        /// <summary>
        /// Obtient ou définit le coût effectif en CPU lors de l'exécution de la requête
        /// </summary>
        /// <value>
        /// Coût effectif en CPU lors de l'exécution de la requête
        /// </value>
        [DataMember]
        public double Cpu { get; set; }

        /// <summary>
        /// Obtient ou définit la durée effective en ms lors de l'exécution de la requête
        /// </summary>
        /// <value>
        /// Durée effective en ms lors de l'exécution de la requête
        /// </value>
        [DataMember]
        public double Duration { get; set; }

        /// <summary>
        /// Obtient ou définit le nombre de lecture du serveur SQL
        /// </summary>
        /// <value>
        /// Nombre de lecture du serveur SQL
        /// </value>
        [DataMember]
        public int Reads { get; set; }

        /// <summary>
        /// Obtient ou définit le nombre de lignes retournées par la requête
        /// </summary>
        /// <value>
        /// Nombre de lignes retournées par la requête
        /// </value>
        [DataMember]
        public int RowCounts { get; set; }

        /// <summary>
        /// Obtient ou définit le nombre d'écriture
        /// </summary>
        /// <value>
        /// Nombre d'écriture
        /// </value>
        [DataMember]
        public int Writes { get; set; }

        /// <summary>
        /// Obtient ou définit si la connexion en provenance du client est fermée.
        /// </summary>
        /// <value>
        /// 	<c>true</c> si la connexion est fermée; sinon, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsConnectionClosed { get; set; }
    }
}
