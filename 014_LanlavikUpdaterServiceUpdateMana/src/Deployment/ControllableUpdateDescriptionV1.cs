using System;
using System.Runtime.Serialization;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// A registered update of one application: its download, its package and its install state
    /// (a ControllableUpdateState value).
    /// </summary>
    [DataContract]
    public class ControllableUpdateDescriptionV1
    {
        [DataMember]
        public UpdateDescriptionV2 DownloadDescription { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public DateTime? InstallationDate { get; set; }

        [DataMember]
        public bool IsInstalledAutomatically { get; set; }

        [DataMember]
        public string NameOfInstaller { get; set; }

        [DataMember]
        public PackageUpdateV1 PackageDescription { get; set; }

        [DataMember]
        public int UpdateState { get; set; }
    }
}
