/*
 * Defines the WCF contracts of an application directory where service hosts register, and of the
 * external service manager, plus the data contracts both exchange. Every operation wraps its data
 * in SimpleBusinessResult, and both services offer full and local cartography as
 * ExternalServicesCartographyV1. The data classes are serialized by DataContractSerializer, which
 * runs no constructors or field initializers on deserialization, so collection properties create
 * their backing collection lazily in the getter and never return null.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using Lanlavik.Data;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.Progiciel.ServiceModel;

namespace Lanlavik.ServiceModel.ApplicationDirectory
{
    /// <summary>Marker of the application directory's contracts.</summary>
    public interface IApplicationDirectoryService
    {
    }

    /// <summary>The application directory: where service hosts register and are looked up.</summary>
    [ServiceContract]
    public interface IApplicationDirectoryServiceV1 : IApplicationDirectoryService
    {
        /// <summary>
        /// Registration and unregistration take the same ServiceHostApplicationInfosV1, so a host
        /// can send the object it registered with to unregister.
        /// </summary>
        [OperationContract]
        SimpleBusinessResult<bool> RegisterServiceHostApplication(ServiceHostApplicationInfosV1 infos);

        [OperationContract]
        SimpleBusinessResult<bool> UnregisterServiceHostApplication(ServiceHostApplicationInfosV1 infos);

        [OperationContract]
        SimpleBusinessResult<Collection<ServiceHostApplicationInfosV1>> GetRegisteredServiceHostApplications(string applicationName);

        [OperationContract]
        SimpleBusinessResult<Collection<ServiceHostApplicationInfosV1>> GetRegisteredLocalServiceHostApplications(string applicationName);

        /// <summary>
        /// Same return type as IExternalServiceManagerV1.GetFullCartography, whose result lists
        /// hosts as ServiceHostApplicationInfosV1.
        /// </summary>
        [OperationContract]
        SimpleBusinessResult<Cartography.ExternalServicesCartographyV1> GetFullCartography();

        [OperationContract]
        SimpleBusinessResult<Cartography.ExternalServicesCartographyV1> GetLocalCartography();
    }

    /// <summary>What an application host publishes about itself.</summary>
    [DataContract]
    public class ServiceHostApplicationInfosV1
    {
        /// <summary>
        /// Stays null until PointsOfAccess is first read, including after deserialization, where no
        /// initializer would have run.
        /// </summary>
        private Collection<AccessPointV1> _pointsOfAccess;

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// The serializer reads through this getter, so an instance with no access points is sent
        /// with an empty collection rather than null.
        /// </summary>
        [DataMember]
        public Collection<AccessPointV1> PointsOfAccess
        {
            // Example: two reads on a fresh object return the same new empty collection; after
            // setting null, the next read creates another empty one.
            get { return _pointsOfAccess ?? (_pointsOfAccess = new Collection<AccessPointV1>()); }
            set { _pointsOfAccess = value; }
        }
    }

    [DataContract]
    public class AccessPointV1
    {
        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public ConfigurationType ConfigType { get; set; }
    }
}

namespace Lanlavik.ServiceModel
{
    using Lanlavik.ServiceModel.ApplicationDirectory;
    using Lanlavik.ServiceModel.Configuration;

    [DataContract]
    public class ExternalServiceEndPointV1
    {
        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public string ContractName { get; set; }
    }

    [DataContract]
    public class ServiceApplicationDescriptionV1
    {
        /// <summary>
        /// The only constructor requires the application name; DataContractSerializer skips
        /// constructors, so a deserialized instance gets ApplicationName only from the message.
        /// </summary>
        public ServiceApplicationDescriptionV1(string applicationName)
        {
            ApplicationName = applicationName;
        }

        /// <summary>
        /// Version in type position resolves to System.Version, not to the string Version property
        /// below, because type lookup ignores non-type members.
        /// </summary>
        [DataMember]
        public Version ActivationMinVersion { get; set; }

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string ApplicationRadical { get; set; }

        [DataMember]
        public string CurrentBaseVersion { get; set; }

        [DataMember]
        public DateTime ExpiryDate { get; set; }

        [DataMember]
        public string MobileSynchroVersion { get; set; }

        [DataMember]
        public string SetupApplicationName { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string VersionBaseMax { get; set; }

        [DataMember]
        public string VersionBaseMin { get; set; }
    }

    /// <summary>The service that each host exposes to other applications.</summary>
    [ServiceContract]
    [StandardFaults]
    public interface IExternalServiceManagerV1
    {
        /// <summary>
        /// Because the interface is marked StandardFaults, CustomChannelFactory.ApplyConfiguration
        /// adds that attribute to the client contract's behaviours when it is missing, so the
        /// client knows the faults these operations send.
        /// </summary>
        [OperationContract]
        SimpleBusinessResult<Collection<string>> GetAddressesOfTheThirdPartyApplication(string applicationName, ConfigurationType configType);

        /// <summary>
        /// ExternalContextV1 keeps its typed values in its Properties dictionary under fixed keys;
        /// for example DomainId 42 is stored as the string "42".
        /// </summary>
        [OperationContract]
        SimpleBusinessResult<Collection<ExternalServiceEndPointV1>> GetExternalEndPointList(ExternalContextV1 externalContext);

        [OperationContract]
        SimpleBusinessResult<ServiceApplicationDescriptionV1> GetApplicationHostInfos();

        [OperationContract]
        SimpleBusinessResult<Collection<Cartography.DataBaseContextV1>> GetDataBaseContextList();

        [OperationContract]
        SimpleBusinessResult<Cartography.ExternalServicesCartographyV1> GetFullCartography();

        [OperationContract]
        SimpleBusinessResult<Cartography.ExternalServicesCartographyV1> GetLocalCartography();
    }
}

namespace Lanlavik.ServiceModel.Cartography
{
    using Lanlavik.ServiceModel.ApplicationDirectory;

    [DataContract]
    public class DataBaseContextV1
    {
        [DataMember]
        public string DataBaseName { get; set; }

        [DataMember]
        public string DataBaseFileName { get; set; }
    }

    /// <summary>The registered hosts of the directory.</summary>
    [DataContract]
    public class ExternalServicesCartographyV1
    {
        private Collection<ServiceHostApplicationInfosV1> _serviceHostApplications;

        [DataMember]
        public Collection<ServiceHostApplicationInfosV1> ServiceHostApplications
        {
            get { return _serviceHostApplications ?? (_serviceHostApplications = new Collection<ServiceHostApplicationInfosV1>()); }
            set { _serviceHostApplications = value; }
        }
    }
}
