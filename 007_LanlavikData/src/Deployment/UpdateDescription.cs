/*
 * Serializable state of one file download: job, file and transaction ids, source address, hash,
 * local paths, progress flags, attempt count, last error, timestamps and a map of application
 * paths. Most values are data members through their public properties. The two dates and the path
 * map are instead serialized through their private fields under explicit names, so their public
 * properties carry no attribute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;


namespace Lanlavik.Data.Deployment
{
    [DataContract]
    public class UpdateDescription
    {
        /// <summary>
        /// The contract name keeps this exact spelling, with a capital L; renaming it changes what
        /// existing serialized data maps to.
        /// </summary>
        [DataMember(Name = "DownLoadEndDate")]
        private DateTime? _downLoadEndDate;
        [DataMember(Name = "DownloadStartDate")]
        private DateTime? _downloadStartDate;

        private Guid _jobId;
        private string _fileId;
        private string _transactionId;
        private string _fileName;
        private Uri address;
        private string hash;
        private bool _alreadyDownloaded;
        private bool _dowloadRunning;
        private int _downloadAttempts;
        private string _fullPathName;
        private string _lastErrorMessage;
        /// <summary>
        /// Serialized through the field under the name ApplicationPaths, so the public property
        /// below needs no attribute.
        /// </summary>
        [DataMember(Name ="ApplicationPaths")]
        private Dictionary<String, String> _applicationPaths = new Dictionary<String, String>();

        [DataMember]
        public Guid JobId
        {
            get { return _jobId; }
            set { _jobId = value; }
        }

        [DataMember]
        public string FileId
        {
            get { return _fileId; }
            set { _fileId = value; }
        }

        [DataMember]
        public string TransactionId
        {
            get { return _transactionId; }
            set { _transactionId = value; }
        }

        [DataMember]
        public String FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        [DataMember]
        public Uri Address
        {
            get { return address; }
            set { address = value; }
        }

        [DataMember]
        public string Hash
        {
            get { return hash; }
            set { hash = value; }
        }

        [DataMember]
        public bool AlreadyDownloaded
        {
            get { return _alreadyDownloaded; }
            set { _alreadyDownloaded = value; }
        }

        [DataMember]
        public bool DownloadRunning
        {
            get { return _dowloadRunning; }
            set { _dowloadRunning = value; }
        }

        [DataMember]
        public int DownloadAttempts
        {
            get { return _downloadAttempts; }
            set { _downloadAttempts = value; }
        }

        [DataMember]
        public string FullPathName
        {
            get { return _fullPathName; }
            set { _fullPathName = value; }
        }

        /// <summary>
        /// Inserts FileId between the name and its extension, so FileName setup.msi with FileId 42
        /// gives setup_42.msi. With a null FileName, both path calls return null and the result is
        /// _42.
        /// </summary>
        public string InternalFileName
        {
            get { return Path.GetFileNameWithoutExtension(_fileName) + "_" + _fileId + Path.GetExtension(_fileName); }
        }

        /// <summary>
        /// Not a data member itself; its value is serialized through _downLoadEndDate.
        /// </summary>
        public DateTime? DownloadEndDate
        {
            get { return _downLoadEndDate; }
            set { _downLoadEndDate = value; }
        }

        /// <summary>
        /// Not a data member itself; its value is serialized through _downloadStartDate.
        /// </summary>
        public DateTime? DownloadStartDate
        {
            get { return _downloadStartDate; }
            set { _downloadStartDate = value; }
        }

        [DataMember]
        public string LastErrorMessage
        {
            get { return _lastErrorMessage; }
            set { _lastErrorMessage = value; }
        }

        /// <summary>
        /// The setter can replace the whole map, including with null, in which case the getter
        /// returns null.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public Dictionary<String, String> ApplicationPaths
        {
            get { return _applicationPaths; }
            set { _applicationPaths = value; }
        }
    }
}
