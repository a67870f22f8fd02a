using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Treatment
{
    /// <summary>
    /// Classe definissant un objet de type filtre de compte-rendus de traitements
    /// </summary>
    [DataContract]
    public class TreatmentReportFilter
    {
        #region propriétés principales

        /// <summary>
        /// Récupère ou définit l'identifiant du domaine
        /// </summary>
        [DataMember]
        public int DomainId { get; set; }

        /// <summary>
        /// Récupère ou définit la liste des bagages rassemblant la liste des conditions sur la clé de type string
        /// </summary>
        [DataMember]
        public Collection<TreatmentReportInformation> FilterTreatmentReportInformations { get; set; }

        /// <summary>
        /// Récupère les filtres à valeurs uniques
        /// </summary>
        public Dictionary<TreatmentReportProperty, object> FiltersValues => _filtersValues;

        /// <summary>
        /// Récupère les filtres de type date à intervales de temps
        /// </summary>
        public Dictionary<TreatmentReportProperty, TreatmentReportFilterDateInterval> DateIntervalFiltersValues => _dateIntervalFiltersValues;

        /// <summary>
        /// Récupère les filtres à plusieurs valeurs
        /// </summary>
        public Dictionary<TreatmentReportProperty, IEnumerable<object>> SetOfFiltersValues => _setOfFiltersValues;

        /// <summary>
        /// The field is a DataMember, so the dictionary itself is serialized. The FiltersValues
        /// property above is not a DataMember and just exposes this same instance, so callers add
        /// filters by mutating it. On deserialization, field initializers are not run, so this
        /// field holds whatever was serialized.
        /// </summary>
        [DataMember]
        private readonly Dictionary<TreatmentReportProperty, object> _filtersValues = new Dictionary<TreatmentReportProperty, object>();

        /// <summary>
        /// Serialized the same way as _filtersValues. Each key maps to one start and end interval.
        /// </summary>
        [DataMember]
        private readonly Dictionary<TreatmentReportProperty, TreatmentReportFilterDateInterval> _dateIntervalFiltersValues = new Dictionary<TreatmentReportProperty, TreatmentReportFilterDateInterval>();

        /// <summary>
        /// Serialized the same way as _filtersValues. Each key maps to a set of accepted values, so
        /// the runtime types inside each set must be ones the serializer can handle.
        /// </summary>
        [DataMember]
        private readonly Dictionary<TreatmentReportProperty, IEnumerable<object>> _setOfFiltersValues = new Dictionary<TreatmentReportProperty, IEnumerable<object>>();

        #endregion
    }
}
