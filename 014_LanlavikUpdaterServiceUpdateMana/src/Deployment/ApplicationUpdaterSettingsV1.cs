/*
 * Carries one registered application's updater settings across a data contract. These cover
 * identity and path, the client, model and notification lists, linked applications, the
 * central-server and download switches, the versions, and a nested set of planning values. The
 * collection properties create an empty collection on first read, so callers can add to them
 * without checking for null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// Updater settings of one registered application (UpdaterParametersItem outside the service).
    /// </summary>
    [DataContract]
    public class ApplicationUpdaterSettingsV1
    {
        /// <summary>
        /// The backing fields stay null until a getter runs; DataContractSerializer does not call
        /// the constructor, so deserialized instances that lack a member also fall back on the lazy
        /// getters.
        /// </summary>
        private Collection<string> _clientIds;
        private Collection<string> _modelIds;
        private Collection<string> _notifyAddresses;
        private Dictionary<string, string> _linkedApplications;

        /// <summary>
        /// Only name and path are set here; every other member keeps its default (false, 0 or null)
        /// until it is assigned.
        /// </summary>
        public ApplicationUpdaterSettingsV1(string applicationName, string applicationPath)
        {
            ApplicationName = applicationName;
            ApplicationPath = applicationPath;
        }

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string ApplicationPath { get; set; }

        /// <summary>
        /// Assigning null is accepted: the next read replaces it with a fresh empty collection, so
        /// the getter never returns null.
        /// </summary>
        [DataMember]
        public Collection<string> ClientIds { get { return _clientIds ?? (_clientIds = new Collection<string>()); } set { _clientIds = value; } }

        [DataMember]
        public Collection<string> ModelIds { get { return _modelIds ?? (_modelIds = new Collection<string>()); } set { _modelIds = value; } }

        [DataMember]
        public Collection<string> NotifyAddresses { get { return _notifyAddresses ?? (_notifyAddresses = new Collection<string>()); } set { _notifyAddresses = value; } }

        [DataMember]
        public Dictionary<string, string> LinkedApplications { get { return _linkedApplications ?? (_linkedApplications = new Dictionary<string, string>()); } set { _linkedApplications = value; } }

        [DataMember]
        public string EmailSender { get; set; }

        [DataMember]
        public bool IsUsingCentralizedServer { get; set; }

        [DataMember]
        public string BinaryName { get; set; }

        [DataMember]
        public int ClientLayerRevision { get; set; }

        [DataMember]
        public Version CurrentVersion { get; set; }

        [DataMember]
        public int IdentificationKind { get; set; }

        [DataMember]
        public string DownloadServer { get; set; }

        [DataMember]
        public bool IsFah { get; set; }

        [DataMember]
        public Version FrameworkVersion { get; set; }

        [DataMember]
        public bool DownloadEnabled { get; set; }

        [DataMember]
        public bool RecommendedUpdates { get; set; }

        /// <summary>
        /// Unlike the collections, this is not created on read, so it stays null unless it is
        /// assigned or deserialized.
        /// </summary>
        [DataMember]
        public ApplicationUpdaterPlanningSettingsV1 PlanningSettings { get; set; }
    }

    /// <summary>
    /// The planning values of one application, carried nested in PlanningSettings.
    /// </summary>
    [DataContract]
    public class ApplicationUpdaterPlanningSettingsV1
    {
        [DataMember]
        public int DelayBeforeFirstUpdates { get; set; }

        [DataMember]
        public decimal DownloadScheduledTime { get; set; }

        [DataMember]
        public bool MustDownloadAtScheduledTime { get; set; }

        [DataMember]
        public bool ParamUpdateIsScheduled { get; set; }

        [DataMember]
        public decimal ParamUpdateScheduledTime { get; set; }

        [DataMember]
        public bool PatchUpdateIsScheduled { get; set; }

        [DataMember]
        public decimal PatchUpdateScheduledTime { get; set; }

        /// <summary>
        /// ApplicationUpdater takes the matching UpdaterParametersItem value as the number of
        /// minutes between downloads, and it reschedules a waiting download when this value
        /// changes.
        /// </summary>
        [DataMember]
        public int UpdatePeriodicity { get; set; }
    }
}
