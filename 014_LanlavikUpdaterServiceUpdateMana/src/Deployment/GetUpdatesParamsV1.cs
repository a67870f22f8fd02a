/*
 * Request types for update queries. GetUpdatesParamsV1 is the argument of
 * IUpdateServiceV1.GetUpdates. GetMostRelevantUpdatesParamsV1 goes with
 * GetMostRelevantUpdateDescription2, and UpdateKindFiltersV1 selects the package kinds that both
 * most-relevant queries consider.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// What the updater asks the central server for: the application, its version and revisions,
    /// and the clients and models it is registered for.
    /// </summary>
    [DataContract]
    public class GetUpdatesParamsV1
    {
        private Collection<string> _clientIds;
        private Collection<string> _modelIds;

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public Version CurrentVersion { get; set; }

        [DataMember]
        public bool Optional { get; set; }

        [DataMember]
        public bool Mandatory { get; set; }

        [DataMember]
        public int ClientLayerRevision { get; set; }

        [DataMember]
        public int ServicesLayerRevision { get; set; }

        [DataMember]
        public int IdentificationKind { get; set; }

        [DataMember]
        public bool IsFah { get; set; }

        [DataMember]
        public Version FrameworkVersion { get; set; }

        [DataMember]
        public string OSVersion { get; set; }

        /// <summary>
        /// Created empty on first read, and the serializer reads it too, so a request built without
        /// ids sends empty lists instead of nulls.
        /// </summary>
        [DataMember]
        public Collection<string> ClientIds { get { return _clientIds ?? (_clientIds = new Collection<string>()); } set { _clientIds = value; } }

        [DataMember]
        public Collection<string> ModelIds { get { return _modelIds ?? (_modelIds = new Collection<string>()); } set { _modelIds = value; } }
    }

    [DataContract]
    public class GetMostRelevantUpdatesParamsV1
    {
        [DataMember]
        public bool PreferHttpsDownload { get; set; }
    }

    /// <summary>
    /// The values are powers of two so they combine: Setup | Patch is 3, and all three together are
    /// 7. A combined value travels as the list of its member names.
    /// </summary>
    [Flags]
    [DataContract]
    public enum UpdateKindFiltersV1
    {
        [EnumMember]
        Setup = 1,
        [EnumMember]
        Patch = 2,
        [EnumMember]
        Parameters = 4,
    }
}
