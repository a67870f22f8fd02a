using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.AdvancedFilter
{
    /// <summary>
    /// FilterElement of the AdvancedFilter
    /// </summary>
    [DataContract]
    public class FilterElement
    {
        /// <summary>
        /// <para>This contructor need to be public.</para>
        /// <para>Otherwise, we can't serialise the object.</para>
        /// </summary>
        public FilterElement()
        {
            // A fresh key per element; deserialized elements take their stored Id.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// The technical key
        /// </summary>
        [Key]
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// the filter
        /// </summary>
        [DataMember(Name = "A")]
        public Filter Filter { get; set; }

        /// <summary>
        /// the group containing different filters
        /// </summary>
        [DataMember(Name = "B")]
        public FilterGroup Group { get; set; }

        /// <summary>
        /// the operator of associated with the filterfield and the criterion
        /// </summary>
        [DataMember(Name = "C")]
        public Operator? Operator { get; set; }
    }
}
