using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Treatment
{
    /// <summary>
    /// Classe definissant un objet de type filtre de compte-rendus de traitements
    /// </summary>
    [DataContract]
    public class TreatmentReportFilterDateInterval
    {
        #region propriétés principales

        /// <summary>
        /// Récupère ou définit the StartDate
        /// </summary>
        [DataMember]
        public DateTime StartDT { get; set; }

        /// <summary>
        /// Récupère ou définit the EndDate
        /// </summary>
        [DataMember]
        public DateTime EndDT { get; set; }
        #endregion
    }
}
