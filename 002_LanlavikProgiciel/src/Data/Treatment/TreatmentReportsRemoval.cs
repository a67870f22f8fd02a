using Lanlavik;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Treatment
{
    /// <summary>
    /// Information pour la suppression d'enregistrement en base de données
    /// </summary>
    [DataContract]
    public class TreatmentReportsRemoval
    {
        /// <summary>
        /// The three backing fields carry the DataMember attributes, so the data contract
        /// serializes them under their field names rather than the property names.
        /// </summary>
        [DataMember]
        private List<short> _treatmentReportsTypeIds;
        /// <summary>
        /// Declared as IEnumerable, so the runtime type assigned through the property decides what
        /// the serializer writes and must be a type the contract can handle.
        /// </summary>
        [DataMember]
        private IEnumerable<Guid> _treatmentReportIds;
        /// <summary>
        /// Maps a domain identifier to the report identifiers to remove in that domain; null is
        /// never replaced by an empty dictionary here.
        /// </summary>
        [DataMember]
        private Dictionary<int, IEnumerable<Guid>> _treatmentReportIdsByDomainIds;

        /// <summary>
        /// Identifiant du domaine
        /// </summary>
        [DataMember]
        public int DomainId { get; set; }

        /// <summary>
        /// Identifiant de la donnée considérée
        /// </summary>
        [DataMember]
        public Guid TreatmentReportId { get; set; }

        /// <summary>
        /// Identifiant du type de compte rendu
        /// </summary>
        [DataMember]
        public string Grouping { get; set; }

        /// <summary>
        /// Types de compte rendu
        /// </summary>
        public List<short> TreatmentReportTypeIds
        {
            // No copy is made: callers share the list instance, so changes through either
            // reference are visible to both.
            get { return _treatmentReportsTypeIds; }
            set { _treatmentReportsTypeIds = value; }
        }

        /// <summary>
        /// Liste de manières de compte rendu
        /// </summary>
        public IEnumerable<Guid> TreatmentReportIds
        {
            get { return _treatmentReportIds; }
            set { _treatmentReportIds = value; }
        }

        /// <summary>
        /// Liste de manières de compte rendu sur chacun des domaines
        /// </summary>
        public Dictionary<int, IEnumerable<Guid>> TreatmentReportIdsByDomainIds
        {
            get { return _treatmentReportIdsByDomainIds; }
            set { _treatmentReportIdsByDomainIds = value; }
        }
    }
}
