using System.Runtime.Serialization;
using Lanlavik.ServiceModel;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>Version 1 of the context that a third-party application sends: its client, domain, data set, language, radical and user.</summary>
    [DataContract]
    public class ExternalContextV1 : ExternalContextBase
    {
        [DataMember]
        public string ClientId { get; set; }

        [DataMember]
        public string DataSetLabel { get; set; }

        [DataMember]
        public int DomainId { get; set; }

        /// <summary>Culture name.</summary>
        [DataMember]
        public string Language { get; set; }

        /// <summary>Name of a RadicalApplication value.</summary>
        [DataMember]
        public string RadicalApplication { get; set; }

        [DataMember]
        public string UserId { get; set; }
    }
}

