using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Lanlavik;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Treatment
{
    /// <summary>
    /// Type de traitement
    /// </summary>
    [DataContract]
    public class TreatmentType
    {
        /// <summary>
        /// Identifiant
        /// </summary>
        [DataMember]
        [Key]
        public short Id { get; set; }
        /// <summary>
        /// Libellé de clef de type de traitement
        /// </summary>
        [DataMember]
        public string TreatmentTypeKey { get; set; }
        /// <summary>
        /// Valeur de typé de traitement
        /// </summary>
        [DataMember]
        public string TreatmentTypeValue { get; set; }
        /// <summary>
        /// Libellé de clef de type d'application
        /// </summary>
        [DataMember]
        public string TreatmentApplicationKey { get; set; }
        /// <summary>
        /// Valeur de type d'application
        /// </summary>
        [DataMember]
        public string TreatmentApplicationValue { get; set; }
    }
}
