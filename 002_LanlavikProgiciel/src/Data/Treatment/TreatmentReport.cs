using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Treatment
{
    /// <summary>
    /// Classe definissant un objet de type compte-rendu de traitement
    /// </summary>
    [DataContract]
    public class TreatmentReport
    {
        #region propriétés principales

        /// <summary>
        /// Récupère ou définit the identifant unique du traitement
        /// </summary>
        [DataMember]
        [Key]
        public Guid Id { get; set; }

        /// <summary>
        /// Récupère ou définit the indentifiant du domaine
        /// </summary>
        [DataMember]
        public int DomainId { get; set; }

        /// <summary>
        /// Récupère ou définit the état du traitement
        /// </summary>
        [DataMember]
        public TreatmentState TreatmentState { get; set; }

        /// <summary>
        /// Récupère ou définit the type du traitement
        /// </summary>
        [DataMember]
        public TreatmentType TreatmentType { get; set; }

        /// <summary>
        /// Récupère ou définit the date de début de traitement
        /// </summary>
        [DataMember]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Récupère ou définit the date de fin de traitement
        /// </summary>
        [DataMember]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Récupère ou définit the titre du traitement
        /// </summary>
        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// Récupère ou définit the identifiant de la fonction à l'origine du traitement
        /// </summary>
        [DataMember]
        public Guid? FunctionalId { get; set; }

        /// <summary>
        /// Récupère ou définit the regroupement du traitement
        /// </summary>
        [DataMember]
        public string Grouping { get; set; }

        /// <summary>
        /// Récupère ou définit the identifiant de l'util se connectant pour le traitement
        /// </summary>
        [DataMember]
        public string UserCode { get; set; }

        /// <summary>
        /// Récupère ou définit the nom de la machine sur laquelle a été effectué le traitement
        /// </summary>
        [DataMember]
        public string ComputerName { get; set; }

        /// <summary>
        /// Récupère ou définit the version de l'application au moment du traitement
        /// </summary>
        [DataMember]
        public string VersionApplication { get; set; }

        /// <summary>
        /// Récupère ou définit the commentaire du compte rendu
        /// </summary>
        [DataMember]
        public char[] Comment { get; set; }

        /// <summary>
        /// Récupère ou définit the liste de bagages pour la gestion des informations complémentaires
        /// </summary>
        [DataMember]
        public Collection<TreatmentReportInformation> TreatmentReportInformations { get; set; }

        #endregion
    }
}
