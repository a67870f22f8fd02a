/*
 * Data contract for one installation's outcome together with the machine it ran on. It is the
 * argument of IUpdateServiceV1.SendInstallationFeedback.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Result of one setup or patch installation, sent to the central update server.
    /// </summary>
    [DataContract]
    public class InstallationFeedback
    {
        /// <summary>
        /// Guid is a value type, so an unset model travels as Guid.Empty.
        /// </summary>
        [DataMember]
        public Guid ApplicationModel { get; set; }

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public Version ApplicationVersion { get; set; }

        [DataMember]
        public int CPUFrequency { get; set; }

        [DataMember]
        public long PhysicalMemory { get; set; }

        [DataMember]
        public string ClientId { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string InstallPath { get; set; }

        [DataMember]
        public string InstallationMode { get; set; }

        /// <summary>
        /// This DateTime is not nullable, so an unset timestamp travels as DateTime.MinValue
        /// instead of being absent.
        /// </summary>
        [DataMember]
        public DateTime InstallationTimestamp { get; set; }

        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string NetworkIP { get; set; }

        [DataMember]
        public string OSPlatform { get; set; }

        [DataMember]
        public Version OSVersion { get; set; }

        [DataMember]
        public string ServicePack { get; set; }

        [DataMember]
        public string UpdateType { get; set; }
    }
}
