/*
 * Two data contracts for an update. UpdateDescriptionV1 is what the central server's GetUpdates
 * returns, many at once through UpdateDescriptionV1Collection. UpdateDescriptionV2 repeats its
 * first five members and adds the download's start, end and last error, and it serves as
 * ControllableUpdateDescriptionV1.DownloadDescription.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// One update offered by the central server and where to download it.
    /// </summary>
    [DataContract]
    public class UpdateDescriptionV1
    {
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string Hash { get; set; }

        [DataMember]
        public string TransactionId { get; set; }

        [DataMember]
        public string UpdateId { get; set; }

        [DataMember]
        public Uri Url { get; set; }

        [DataMember]
        public Uri DirectDownloadHttpUrl { get; set; }

        [DataMember]
        public Uri DownloadService { get; set; }
    }

    /// <summary>
    /// CollectionDataContract makes this list serialize as a plain sequence of UpdateDescriptionV1
    /// items under this type's name.
    /// </summary>
    [CollectionDataContract]
    public class UpdateDescriptionV1Collection : Collection<UpdateDescriptionV1>
    {
    }

    /// <summary>
    /// Download state of a registered update as the updater service reports it.
    /// </summary>
    [DataContract]
    public class UpdateDescriptionV2
    {
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string Hash { get; set; }

        [DataMember]
        public string TransactionId { get; set; }

        [DataMember]
        public string UpdateId { get; set; }

        [DataMember]
        public Uri Url { get; set; }

        /// <summary>
        /// Nullable, so a download that has not started or ended yet leaves the date null instead
        /// of using DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? DownloadStartDate { get; set; }

        [DataMember]
        public DateTime? DownloadEndDate { get; set; }

        [DataMember]
        public string LastErrorMessage { get; set; }
    }
}
