using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Lanlavik.Data.AdvancedFilter
{
    /// <summary>
    /// Defines the field which will be seen in the advanced filter
    /// </summary>    
    [DataContract]
    public class FilterField
    {
        /// <summary>
        /// The label of the field
        /// </summary>
        [DataMember(Name = "A")]
        public String Label { get; set; }

        /// <summary>
        /// The combination of the entity tyoe and the field name
        /// </summary>
        /// <remarks>Can be used as a key</remarks>
        [Key]
        [DataMember(Name = "B")]
        public String Id { get; set; }

        /// <summary>
        /// the type of the field
        /// </summary>
        [DataMember(Name = "C")]
        public FieldType FieldType { get; set; }

        /// <summary>
        /// the allowed criteria
        /// </summary>
        [DataMember(Name = "D")]
        public Criterion? AllowedCriteria { get; set; }

        /// <summary>
        /// the key of research
        /// </summary>
        [DataMember(Name = "E")]
        public String LookupKind { get; set; }

        /// <summary>
        /// the path of the field (path from the root)
        /// </summary>        
        /// <value> can be " FIELD" for an entity with a unique attribute or "AssociatedEntityName.FIELD"</value>
        /// <example> "Employee.Matricule" </example>
        [DataMember(Name = "F")]
        public String Path { get; set; }

        /// <summary>
        /// Short member names keep the serialized form compact; renaming them breaks stored
        /// filters.
        /// </summary>
        [DataMember(Name = "G")]
        public String Chapter { get; set; }

        /// <summary>
        /// is the field a combobox list field
        /// </summary>
        [DataMember(Name = "H")]
        public Boolean IsComboField { get; set; }

        /// <summary>
        /// The default filter criteria 
        /// </summary>
        [DataMember(Name = "I")]
        public Criterion? DefaultCriterion { get; set; }

        /// <summary>
        /// Empty constructor
        /// </summary>
        public FilterField()
        {
        }
    }
}
