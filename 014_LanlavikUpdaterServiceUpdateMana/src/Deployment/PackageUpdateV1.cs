using System.Collections.Generic;
using System.Runtime.Serialization;
using Lanlavik.Data.Deployment;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// A package as the central server describes it, with its validity and free properties
    /// (the patch revisions among them).
    /// </summary>
    [DataContract]
    public class PackageUpdateV1
    {
        [DataMember]
        public PackageExecutionInfosV1 ExecutionInfos { get; set; }

        [DataMember]
        public SetupDescriptionV1 PackageDescription { get; set; }

        [DataMember]
        public bool IsValid { get; set; }

        [DataMember]
        public Dictionary<string, string> Properties { get; set; }
    }
}
