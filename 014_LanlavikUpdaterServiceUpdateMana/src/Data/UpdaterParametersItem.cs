/*
 * Settings of one registered application: identity, version, ids, layer revisions, notification
 * addresses, download and install scheduling, server choice and linked applications, saved through
 * UpdaterParameters. The Order values fix the XML element order, and DataContractSerializer reads
 * elements in that order, so renumbering or renaming members can drop values from existing files.
 * Members that share an Order are written alphabetically, for example DownloadEnabled before
 * UpdatePeriodicity at 14.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Lanlavik.Diagnostics;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    [DataContract]
    public class UpdaterParametersItem
    {

        /// <summary>
        /// The field carries the contract under the name LinkedApplications because the property
        /// has none. A file without this element leaves the field null, and the property getter
        /// then creates a new dictionary.
        /// </summary>
        [DataMember(Order = 26, Name = "LinkedApplications")]
        Dictionary<string, string> _linkedApplications = new Dictionary<string, string>();

        /// <summary>
        /// Constructeur de l'élément.
        /// </summary>
        /// <param name="applicationName">Le nom de l'application.</param>
        /// <param name="applicationPath">Le chemin de l'application et donc cle unique.</param>
        public UpdaterParametersItem(string applicationName, string applicationPath)
        {
            ApplicationName = applicationName;
            ApplicationPath = applicationPath;
        }

        [DataMember(Order = 0)]
        public string ApplicationName { get; set; }

        /// <summary>
        /// Le chemin de l'application et donc cle unique.
        /// </summary>
        [DataMember(Order = 10)]
        public string ApplicationPath { get; set; }

        [DataMember(Order = 1)]
        public Version CurrentVersion { get; set; }

        Collection<string> _clientIds;
        [DataMember(Order = 2)]
        public Collection<string> ClientIds
        {
            // Created on first use because deserialization runs no constructors or initialisers.
            // Without this, a missing element would leave null; ModelIds and NotifyAddresses
            // follow the same pattern.
            get
            {
                if (_clientIds == null)
                {
                    _clientIds = new Collection<string>();
                }
                return _clientIds;
            }
        }

        [DataMember(Order = 3)]
        public IdentificationKind IdentificationKind { get; set; }

        /// <summary>
        /// The true default holds only for constructed items; a deserialized item with no such
        /// element gets false. The same applies to the -1 revisions, DownloadEnabled and
        /// BinaryName, which becomes null.
        /// </summary>
        private bool _recommendedUpdates = true;

        [DataMember(Order = 5)]
        public bool RecommendedUpdates { get { return _recommendedUpdates; } set { _recommendedUpdates = value; } }



        Collection<string> _modelIds;
        [DataMember(Order = 6)]
        public Collection<string> ModelIds
        {
            get
            {
                if (_modelIds == null)
                {
                    _modelIds = new Collection<string>();
                }
                return _modelIds;
            }
        }
        /// <summary>
        /// -1 is only the default of a constructed item; a deserialized item takes its stored
        /// value, or 0 when the element is missing.
        /// </summary>
        private int _clientLayerRevision = -1;
        [DataMember(Order = 7)]
        public int ClientLayerRevision { get { return _clientLayerRevision; } set { _clientLayerRevision = value; } }

        private int _serviceLayerRevision = -1;
        [DataMember(Order = 8)]
        public int ServicesLayerRevision { get { return _serviceLayerRevision; } set { _serviceLayerRevision = value; } }


        Collection<string> _notifyAdresses;
        [DataMember(Order = 13)]
        public Collection<string> NotifyAddresses
        {
            get
            {
                if (_notifyAdresses == null)
                {
                    _notifyAdresses = new Collection<string>();
                }
                return _notifyAdresses;
            }
        }

        private bool _downloadEnabled = true;
        [DataMember(Order = 14)]
        public bool DownloadEnabled { get { return _downloadEnabled; } set { _downloadEnabled = value; } }

        [DataMember(Order = 14)]
        public int UpdatePeriodicity { get; set; }

        /// <summary>
        /// Shares Order 16 with DownloadScheduledTime and is written first, after
        /// MustDownloadAtScheduledTime at 15.
        /// </summary>
        [DataMember(Order = 16)]
        public int DelayBeforeFirstUpdates { get; set; }

        [DataMember(Order = 15)]
        public bool MustDownloadAtScheduledTime { get; set; }
        [DataMember(Order = 16)]
        public decimal DownloadScheduledTime { get; set; }

        [DataMember(Order = 17)]
        public bool PatchUpdateIsScheduled { get; set; }

        [DataMember(Order = 18)]
        public decimal PatchUpdateScheduledTime { get; set; }

        [DataMember(Order = 19)]
        public bool ParamUpdateIsScheduled { get; set; }

        [DataMember(Order = 20)]
        public decimal ParamUpdateScheduledTime { get; set; }

        string _binaryName = string.Empty;

        [DataMember(Order = 21)]
        public string BinaryName { get { return _binaryName; } set { _binaryName = value; } }

        /// <summary>
        /// The internal setter still works for deserialization, because DataContractSerializer can
        /// set non-public members.
        /// </summary>
        [DataMember(Order = 22)]
        public string DownloadServer { get; internal set; }

        bool _isUsingCentralizedServer = false;

        [DataMember(Order = 23)]
        public bool IsUsingCentralizedServer { get { return _isUsingCentralizedServer; } set { _isUsingCentralizedServer = value; } }

        /// <summary>
        /// Shares Order 23 with IsUsingCentralizedServer and is written before it alphabetically.
        /// </summary>
        [DataMember(Order = 23)]
        public bool IsFah { get; set; }

        [DataMember(Order = 24)]
        public Version FrameworkVersion { get; set; }

        [DataMember(Order = 27)]
        public string EmailSender { get; set; }
        /// <summary>
        /// Liste des applications ainsi que le chemin l'installation.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Sérialisation")]
        public Dictionary<string, string> LinkedApplications { get { if (_linkedApplications == null) { _linkedApplications = new Dictionary<string, string>(); } return _linkedApplications; } set { _linkedApplications = value; } }
    }
}
