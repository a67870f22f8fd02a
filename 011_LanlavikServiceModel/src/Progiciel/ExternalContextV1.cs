using System.Globalization;
using System.Runtime.Serialization;
using Lanlavik.ServiceModel;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>Version 1 of the context that a third-party application sends: its client, domain, data set, language, radical and user,
    /// kept in its properties under the keys of the client's context (which <c>ContextBase.CopyToExternalContext</c> copies there).</summary>
    [DataContract]
    public class ExternalContextV1 : ExternalContextBase
    {
        [DataMember]
        public string ClientId { get { return Get("ClientId"); } set { Properties["ClientId"] = value; } }

        [DataMember]
        public string DataSetLabel { get { return Get("DataSetLabel"); } set { Properties["DataSetLabel"] = value; } }

        [DataMember]
        public int DomainId
        {
            get { return int.TryParse(Get("DomainId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int domainId) ? domainId : 0; }
            set { Properties["DomainId"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>Culture name.</summary>
        [DataMember]
        public string Language { get { return Get("Language"); } set { Properties["Language"] = value; } }

        /// <summary>Name of a RadicalApplication value.</summary>
        [DataMember]
        public string RadicalApplication { get { return Get("Radical"); } set { Properties["Radical"] = value; } }

        [DataMember]
        public string UserId { get { return Get("UserName"); } set { Properties["UserName"] = value; } }

        private string Get(string key)
        {
            return Properties.TryGetValue(key, out string value) ? value : null;
        }
    }
}
