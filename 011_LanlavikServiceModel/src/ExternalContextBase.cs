using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lanlavik.ServiceModel
{
    /// <summary>The context that a third-party application sends with its calls, as plain properties.</summary>
    [DataContract]
    public class ExternalContextBase
    {
        private Dictionary<string, string> _properties;

        [DataMember]
        public Dictionary<string, string> Properties
        {
            get { return _properties ?? (_properties = new Dictionary<string, string>()); }
            set { _properties = value; }
        }
    }
}
