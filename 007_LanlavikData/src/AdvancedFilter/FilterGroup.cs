using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.Data.AdvancedFilter
{
    /// <summary>
    /// <para>FilterGroup of the AdvancedFilter.</para>
    /// <para>Contains a list of <c>FilterElement</c>.</para>
    /// </summary>
    [DataContract]
    public class FilterGroup
    {
        /// <summary>
        /// <para>This contructor need to be public.</para>
        /// <para>Otherwise, we can't serialise the object.</para>
        /// </summary>
        public FilterGroup()
        {
            // Each new group gets its own key; deserialization sets the stored Id.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// The technical key
        /// </summary>
        [Key]
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// The <c>FilterElement</c> included into the group.
        /// </summary>
        [DataMember(Name = "A")]
        // On ne peut pas remplacer List en IList car sérialisation impossble (except with ACC IList-add-ConstructorAssignableTo="Lanlavik.Data.AdvancedFilter.FilterGroup_IListFilterElement_ProxyList")
        // Liste doit être sérialisable en écriture
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "La liste doit être sérialisable, donc avec accès en écriture")]
        public List<FilterElement> Filters { get; set; }
    }
}
