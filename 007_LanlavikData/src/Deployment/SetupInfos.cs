using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Lanlavik.Data.Properties;
using Lanlavik.Diagnostics;
using Lanlavik.SecurityModel;
using Lanlavik.Utilities;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Serialized as a data contract; members marked with an Order are written after the unordered
    /// ones, in ascending Order, so changing an Order value changes the wire layout.
    /// </summary>
    [DataContract]
    public class SetupInfos
    {
        /// <summary>
        /// The server revision arguments are named differently from the properties they fill:
        /// serverServiceRevision goes to ServerServicesRevision and serverBreakingServiceRevision
        /// goes to ServerLastCompatibilityBreakingServicesRevision.
        /// </summary>
        public SetupInfos(bool clientLayer, bool serviceLayer, bool databaseLayer, int clientLayerRevision, int serviceLayerRevision, int clientLastCompatibilityBreakingServicesRevision,
                          int serviceLastCompatibilityBreakingServicesRevision, int serverServiceRevision, int serverBreakingServiceRevision, Guid modeleId, OSInformation oSMachine, string localConnectionTest, bool isUsingRemoteServices)
        {
            ClientLayer = clientLayer;
            ServiceLayer = serviceLayer;
            DatabaseLayer = databaseLayer;
            OSMachine = oSMachine;
            ClientLayerRevision = clientLayerRevision;
            ServiceLayerRevision = serviceLayerRevision;
            ClientLastCompatibilityBreakingServicesRevision = clientLastCompatibilityBreakingServicesRevision;
            ServiceLastCompatibilityBreakingServicesRevision = serviceLastCompatibilityBreakingServicesRevision;
            ServerServicesRevision = serverServiceRevision;
            ServerLastCompatibilityBreakingServicesRevision = serverBreakingServiceRevision;
            LocalConnectionTest = localConnectionTest;
            ModeleId = modeleId;
            IsUsingRemoteServices = isUsingRemoteServices;
            LinkedApplications = new Dictionary<string, string>();
            LinkedApplicationsInfos = new Collection<DeploymentProviderInfos>();
        }

        #region Properties

        /// <summary>
        /// Setters of the layer flags are internal, so only this assembly can change which layers
        /// are reported as installed, while the DataContract serializer can still set them.
        /// </summary>
        [DataMember]
        public bool ClientLayer
        {
            get { return _clientLayer; }
            internal set { _clientLayer = value; }
        }

        private bool _clientLayer;

        /// <summary>
        /// Numero de version des repositories actuellement installes.
        /// Initialisation du fichier "mirrorversionfile.description".
        /// </summary>
        [DataMember(Order = 5)]
        public int ClientLayerRevision
        {
            get { return _clientLayerRevision; }
            internal set { _clientLayerRevision = value; }
        }

        private int _clientLayerRevision;

        /// <summary>
        /// Numero de version du repository contenant les metadata des derniers services modifies avec un changement de contrat de donnees
        /// Initialisation du fichier "mirrorversionfile.description" de ClientLayer.
        /// </summary>
        [DataMember(Order = 6)]
        public int ClientLastCompatibilityBreakingServicesRevision { get; set; }

        [DataMember]
        public bool DatabaseLayer
        {
            get { return _databaseLayer; }
            internal set { _databaseLayer = value; }
        }

        private bool _databaseLayer;

        /// <summary>
        /// Numero de version des repositories actuellement installes.
        /// Initialisation du fichier "mirrorversionfile.description".
        /// </summary>
        [DataMember(Order = 7)]
        public int ServiceLayerRevision { get; set; }

        /// <summary>
        /// Numero de version du repository contenant les metadata des derniers services modifies avec un changement de contrat de donnees
        /// Initialisation du fichier "mirrorversionfile.description".
        /// </summary>
        [DataMember(Order = 8)]
        public int ServiceLastCompatibilityBreakingServicesRevision { get; set; }

        [DataMember]
        public bool ServiceLayer
        {
            get { return _serviceLayer; }
            internal set { _serviceLayer = value; }
        }

        private bool _serviceLayer;

        /// <summary>
        /// Carried as part of the contract, so OSInformation must itself be serializable by the
        /// data contract serializer.
        /// </summary>
        [DataMember]
        public OSInformation OSMachine
        {
            get { return _oSMachine; }
            internal set { _oSMachine = value; }
        }


        private OSInformation _oSMachine;

        /// <summary>
        /// For TEST ONLY
        /// Test for Local Client Machine
        /// </summary>
        [DataMember(Order = 9)]
        public string LocalConnectionTest { get; internal set; }

        /// <summary>
        /// Serialized with Order 10; keep the numbering unique and ascending when adding members.
        /// </summary>
        [DataMember(Order = 10)]
        public Guid ModeleId { get; internal set; }

        /// <summary>
        /// Numero de version du repository contenant les metadata des derniers services modifies avec un changement de contrat de donnees
        /// Utilisé pour calculer le repository cible pour forcer la reinstallation des composants
        /// </summary>
        [DataMember(Order = 11)]
        public int ServerLastCompatibilityBreakingServicesRevision { get; set; }

        /// <summary>
        /// Inutile pour le client
        /// </summary>
        [DataMember(Order = 12)]
        public int ServerServicesRevision { get; set; }

        /// <summary>
        /// Pour sauvegarder l'info
        /// </summary>
        [DataMember(Order = 13)]
        public bool IsUsingRemoteServices { get; set; }

        /// <summary>
        /// Applications liées (nom, chemin).
        /// </summary>
        [DataMember(Order = 15)]
        public Dictionary<string, string> LinkedApplications { get; set; }

        /// <summary>
        /// Descriptions de déploiement des applications liées.
        /// </summary>
        [DataMember(Order = 16)]
        public Collection<DeploymentProviderInfos> LinkedApplicationsInfos { get; private set; }

        #endregion
    }
}
