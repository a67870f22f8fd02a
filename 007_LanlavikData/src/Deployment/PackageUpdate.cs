/*
 * Data contract that bundles a SetupDescription with its PackageExecutionInfos, a validity flag
 * and a string-to-string property map, all serialized as data members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Deployment
{
    [DataContract]
    public class PackageUpdate
    {
        [DataMember]
        public SetupDescription PackageDescription { get; set; }
        [DataMember]
        public PackageExecutionInfos ExecutionInfos { get; set; }
        [DataMember]
        public bool IsValid { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        [DataMember]
        public Dictionary<String, String> Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
        /// <summary>
        /// Starts as an empty dictionary for instances built with new, so Properties can be filled
        /// without first assigning it.
        /// </summary>
        private Dictionary<String, String> _properties = new Dictionary<String, String>();
    }
}
