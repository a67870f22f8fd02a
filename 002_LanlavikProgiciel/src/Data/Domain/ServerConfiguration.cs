using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Domain
{
    // ServerConfiguration

    /// <summary>
    /// Configuration du serveur LifeOffice
    /// </summary>
    [DataContract]
    [Serializable]
    public class ServerConfiguration
    {
        [DataMember]
        public HostingType HostingType { get; set; }

        [DataMember]
        public bool HasServerInternetConnection { get; set; }

        [DataMember]
        public string NewClientSetupUrlBase { get; set; }

        [DataMember]
        public string CurrentBaseVersion { get; set; }

        /// <summary>
        /// Null means no minimum delay has been configured.
        /// </summary>
        [DataMember]
        public int? MaintenanceMinTickDelay { get; set; }

        [DataMember]
        public int ServiceLayerRevision { get; set; }

        /// <summary>
        /// Compared with ServiceLayerRevision by callers; this class does not enforce any relation
        /// between the two.
        /// </summary>
        [DataMember]
        public int BreakingServiceLayerRevision { get; set; }

        /// <summary>
        /// La clef d'instrumentation AppInsights : permet de journaliser les messages applicatifs client dans un service cloud
        /// </summary>
        [DataMember]
        public string AppInsightsInstrumentationKey { get; set; }
		
        /// <summary>
        /// Fichier de test : Si présent il doit comporter "Ok", dans son premier ligne, sinon la base reste inaccessible.
        /// </summary>
        [DataMember]		
		public string LocalConnectionTestFile { get; set; }
    }
}
