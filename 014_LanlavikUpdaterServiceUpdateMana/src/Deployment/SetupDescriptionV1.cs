/*
 * Data contract for one package description that can also act as a bundle. PackagesDescriptions
 * holds child descriptions of the same type, so a whole tree of packages travels in one message.
 * It is what the most-relevant-update queries return, the body of a stream request and part of
 * PackageUpdateV1.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Lanlavik.Deployment
{
    /// <summary>
    /// Description of an update package (setup, patch, parameters or a bundle of them) as it
    /// travels outside the service. FileLocationServiceDeployment is "Protocol:Address".
    /// </summary>
    [DataContract]
    public class SetupDescriptionV1
    {
        private Collection<string> _osVersions;
        private Collection<SetupDescriptionV1> _packagesDescriptions;
        private Dictionary<string, string> _properties;

        [DataMember]
        public bool FullSetup { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Information { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public int PackageDataType { get; set; }

        [DataMember]
        public int Platform { get; set; }

        [DataMember]
        public int UpdateType { get; set; }

        /// <summary>
        /// Both validity bounds are non-nullable DateTime values, so a bound left unset travels as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime ValidityMinDate { get; set; }

        [DataMember]
        public DateTime ValidityMaxDate { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string VersionMin { get; set; }

        [DataMember]
        public string VersionMax { get; set; }

        [DataMember]
        public bool IsGenerated { get; set; }

        /// <summary>
        /// Like the other two collections, this is created empty on first read. That includes
        /// instances the serializer made without running initializers, and a description that never
        /// touches them still sends them as empty.
        /// </summary>
        [DataMember]
        public Collection<string> OSVersions { get { return _osVersions ?? (_osVersions = new Collection<string>()); } set { _osVersions = value; } }

        [DataMember]
        public Collection<SetupDescriptionV1> PackagesDescriptions { get { return _packagesDescriptions ?? (_packagesDescriptions = new Collection<SetupDescriptionV1>()); } set { _packagesDescriptions = value; } }

        [DataMember]
        public Dictionary<string, string> Properties { get { return _properties ?? (_properties = new Dictionary<string, string>()); } set { _properties = value; } }

        [DataMember]
        public string FileLocationServiceDeployment { get; set; }

        [DataMember]
        public string ApplictionName { get; set; }
    }
}
