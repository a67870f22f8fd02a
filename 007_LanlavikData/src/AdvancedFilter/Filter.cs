using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Lanlavik.Data.AdvancedFilter
{
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Types from the list below are accepted in Value during serialization; register extra types
    /// before the first serializer is built.
    /// </summary>
    [DataContract, KnownType("GetKnownTypes")]
    public class Filter
    {
        private static List<Type> _knowTypes = new List<Type>() { typeof(EntityKey) };

        /// <summary>
        /// <para>This contructor need to be public.</para>
        /// <para>Otherwise, we can't serialise the object.</para>
        /// </summary>
        public Filter()
        {
            // Each new filter gets its own key; deserialization sets Id from the data.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// The technical key.
        /// </summary>
        [Key]
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// <c>FilterField</c> reference.
        /// </summary>
        [DataMember(Name = "A")]
        public String FilterFieldId { get; set; }

        /// <summary>
        /// The chosen <c>Criterion</c>.
        /// </summary>
        [DataMember(Name = "B")]
        public Criterion? Criterion { get; set; }

        /// <summary>
        /// The value to search for.
        /// </summary>
        [DataMember(Name = "C")]
        public Object Value { get; set; }

        /// <summary>
        /// The values to search for (With the <c>Criterion</c> associate).
        /// </summary>
        [DataMember(Name = "D")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<EntityKey> ValueList { get; set; }

        /// <summary>
        /// Specify if the filter is to be defined by the user.
        /// </summary>
        [DataMember(Name = "E")]
        public Boolean ToBeDefined { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static Type[] GetKnownTypes()
        {
            return _knowTypes.ToArray();
        }

        public static void RegisterKnownType(Type type)
        {
            // Duplicates are not checked, so registering a type twice adds it twice.
            _knowTypes.Add(type);
        }

        [Browsable(false)]
        public static void RegisterKnownAssembly(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            // GetTypes throws if any type of the assembly cannot be loaded.
            foreach (var type in assembly.GetTypes())
            {
                var attributes = Attribute.GetCustomAttributes(type);
                if (attributes.Length > 0)
                {
                    foreach (var att in attributes)
                    {
                        // A type is registered once per matching attribute; DataContract cannot
                        // repeat, so at most once per call.
                        if (att is DataContractAttribute)
                            RegisterKnownType(type);
                    }
                }
            }
        }
    }
}
