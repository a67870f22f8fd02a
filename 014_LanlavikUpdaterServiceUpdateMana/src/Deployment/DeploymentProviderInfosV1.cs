/*
 * Data contracts that carry a calling application's description of itself in one request.
 * DeploymentProviderInfosV1 pairs an ApplicationDescriptionV1 with a SetupInfosV1. SetupInfosV1
 * holds an OSInformationV1 and can nest further DeploymentProviderInfosV1 for linked applications,
 * so the graph can recurse to any depth. Each DataMember travels under its property name and each
 * class under its own name, so renaming either changes the wire contract with the other side. The
 * collection properties create themselves empty on first read, so readers need no null checks even
 * when a message left them out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// What a calling application says about itself when it asks for updates.
    /// </summary>
    [DataContract]
    public class DeploymentProviderInfosV1
    {
        [DataMember]
        public ApplicationDescriptionV1 ApplicationInfos { get; set; }

        [DataMember]
        public SetupInfosV1 SetupInfos { get; set; }
    }

    [DataContract]
    public class ApplicationDescriptionV1
    {
        /// <summary>
        /// DataContractSerializer builds instances without calling this constructor, so on the
        /// receiving side both values come from the message. Version and the other strings are not
        /// set here and stay null until assigned, and IsHosted stays false.
        /// </summary>
        public ApplicationDescriptionV1(string applicationName, string applicationPath)
        {
            ApplicationName = applicationName;
            ApplicationPath = applicationPath;
        }

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string ApplicationPath { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string SetupApplicationName { get; set; }

        [DataMember]
        public string PatchApplicationName { get; set; }

        [DataMember]
        public string CurrentBaseVersion { get; set; }

        [DataMember]
        public string SetupCulture { get; set; }

        [DataMember]
        public bool IsHosted { get; set; }
    }

    /// <summary>
    /// Installed layers, their revisions, the model and the machine of the calling application.
    /// </summary>
    [DataContract]
    public class SetupInfosV1
    {
        private Dictionary<string, string> _linkedApplications;
        private Collection<DeploymentProviderInfosV1> _linkedApplicationsInfos;

        /// <summary>
        /// Copies each scalar argument into its property. The two linked-application collections
        /// are left unset and appear empty on first read.
        /// </summary>
        public SetupInfosV1(bool clientLayer, bool serviceLayer, bool databaseLayer, int clientLayerRevision, int serviceLayerRevision, int clientLastCompatibilityBreakingServicesRevision,
                            int serviceLastCompatibilityBreakingServicesRevision, int serverServicesRevision, int serverLastCompatibilityBreakingServicesRevision, Guid modeleId, OSInformationV1 osMachine, string localConnectionTest, bool isUsingRemoteServices)
        {
            ClientLayer = clientLayer;
            ServiceLayer = serviceLayer;
            DatabaseLayer = databaseLayer;
            ClientLayerRevision = clientLayerRevision;
            ServiceLayerRevision = serviceLayerRevision;
            ClientLastCompatibilityBreakingServicesRevision = clientLastCompatibilityBreakingServicesRevision;
            ServiceLastCompatibilityBreakingServicesRevision = serviceLastCompatibilityBreakingServicesRevision;
            ServerServicesRevision = serverServicesRevision;
            ServerLastCompatibilityBreakingServicesRevision = serverLastCompatibilityBreakingServicesRevision;
            ModeleId = modeleId;
            OSMachine = osMachine;
            LocalConnectionTest = localConnectionTest;
            IsUsingRemoteServices = isUsingRemoteServices;
        }

        [DataMember]
        public bool ClientLayer { get; set; }

        [DataMember]
        public bool ServiceLayer { get; set; }

        [DataMember]
        public bool DatabaseLayer { get; set; }

        [DataMember]
        public int ClientLayerRevision { get; set; }

        [DataMember]
        public int ServiceLayerRevision { get; set; }

        [DataMember]
        public int ClientLastCompatibilityBreakingServicesRevision { get; set; }

        [DataMember]
        public int ServiceLastCompatibilityBreakingServicesRevision { get; set; }

        [DataMember]
        public int ServerServicesRevision { get; set; }

        [DataMember]
        public int ServerLastCompatibilityBreakingServicesRevision { get; set; }

        [DataMember]
        public Guid ModeleId { get; set; }

        [DataMember]
        public OSInformationV1 OSMachine { get; set; }

        [DataMember]
        public string LocalConnectionTest { get; set; }

        [DataMember]
        public bool IsUsingRemoteServices { get; set; }

        /// <summary>
        /// Reading creates an empty dictionary when the field is null. This also covers instances
        /// made by the serializer, whose constructor and field initializers never run. Assigning
        /// null is allowed, and the next read replaces it with a new empty dictionary.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> LinkedApplications { get { return _linkedApplications ?? (_linkedApplications = new Dictionary<string, string>()); } set { _linkedApplications = value; } }

        /// <summary>
        /// Created lazily in the same way as LinkedApplications. Each entry is a full
        /// DeploymentProviderInfosV1, so a linked application can carry its own linked applications
        /// in turn.
        /// </summary>
        [DataMember]
        public Collection<DeploymentProviderInfosV1> LinkedApplicationsInfos { get { return _linkedApplicationsInfos ?? (_linkedApplicationsInfos = new Collection<DeploymentProviderInfosV1>()); } set { _linkedApplicationsInfos = value; } }
    }

    [DataContract]
    public class OSInformationV1
    {
        [DataMember]
        public string NumVersion { get; set; }

        [DataMember]
        public int Platform { get; set; }

        [DataMember]
        public string ServicePack { get; set; }

        [DataMember]
        public bool IsServerOS { get; set; }
    }
}
