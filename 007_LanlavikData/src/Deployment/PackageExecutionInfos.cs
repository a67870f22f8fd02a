using System.Runtime.Serialization;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Represents auto-extraction infos - settings configurable from sdplx file when
    /// </summary>
    [DataContract]
    public class PackageExecutionInfos
    {
        /// <summary>
        /// Gets or sets the command line.
        /// </summary>
        /// <value>The command line.</value>
        [DataMember]
        public string CommandLine { get; set; }

        /// <summary>
        /// Gets or sets the stub application description.
        /// </summary>
        /// <value>The stub application description.</value>
        [DataMember]
        public string ApplicationDescription { get; set; }

        /// <summary>
        /// Gets or sets the stub version.
        /// </summary>
        /// <value>The stub version.</value>
        [DataMember]
        public string Version { get; set; }
    }
}
