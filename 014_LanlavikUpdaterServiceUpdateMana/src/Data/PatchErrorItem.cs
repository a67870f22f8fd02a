/*
 * Serializable record of one patch error for one application. It can be read and written both by
 * XmlSerializer, through the XmlElement attributes, and by data contract serialization, through
 * the DataMember attributes, under the namespace set on the class.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    using System;

    [Serializable]
    [DataContract(Namespace = "Lanlavik.Progiciel.Deployment.Patch.Utils")]
    public class PatchErrorItem
    {
        [XmlElement]
        [DataMember]
        public String ApplicationPath { get; set; }

        [XmlElement]
        [DataMember]
        public String ApplicationName { get; set; }

        [XmlElement]
        [DataMember]
        public String ApplicationVersion { get; set; }

        [XmlElement]
        [DataMember]
        public string Message { get; set; }

        [XmlElement]
        [DataMember]
        public string MessageId { get; set; }

        [XmlElement]
        [DataMember]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Paired with ServiceRevision; MaxRevision in UpdateDownloaderHelper takes the larger of
        /// the two.
        /// </summary>
        [XmlElement]
        [DataMember]
        public Int32 ClientRevision { get; set; }

        [XmlElement]
        [DataMember]
        public Int32 ServiceRevision { get; set; }

        /// <summary>
        /// Serialized like the other members, so the enum's values are part of the stored format.
        /// </summary>
        [XmlElement]
        [DataMember]
        public PatchErrorType ErrorType { get; set; }

        [XmlElement]
        [DataMember]
        public Boolean IsScheduledInstallation { get; set; }

        [XmlElement]
        [DataMember]
        public Boolean IsFresh { get; set; }

        [XmlElement]
        [DataMember]
        public Boolean HasBeenSent { get; set; }

        #region Constructeurs

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild instances, so it is
        /// declared explicitly.
        /// </summary>
        public PatchErrorItem()
        { }

        #endregion

    }
}
