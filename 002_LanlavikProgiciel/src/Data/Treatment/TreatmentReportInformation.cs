using System.Runtime.Serialization;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Treatment
{
    /// <summary>
    /// Classe definissant une information complémentaire d'un compte-rendu de traitement
    /// </summary>
    [DataContract]
    public class TreatmentReportInformation
    {
        #region propriétés principales

        /// <summary>
        /// Récupère ou définit the clé du bagage
        /// </summary>
        [DataMember]
        [Key]
        public string Id { get; set; }

        /// <summary>
        /// Récupère ou définit the valeur du bagage
        /// </summary>
        [DataMember]
        public string Comment { get; set; }
        #endregion
    }
}
