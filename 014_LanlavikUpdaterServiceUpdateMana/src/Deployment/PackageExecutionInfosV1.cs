using System.Runtime.Serialization;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// PackageExecutionInfos as it travels outside the service.
    /// </summary>
    [DataContract]
    public class PackageExecutionInfosV1
    {
        [DataMember]
        public string ApplicationDescription { get; set; }

        [DataMember]
        public string CommandLine { get; set; }

        [DataMember]
        public string Version { get; set; }
    }
}
