/*
 * Defines a serializable exception for service configuration errors. It derives from
 * NullReferenceException, so handlers catching that type also catch it, and the protected
 * constructor rebuilds it during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.ServiceModel.Configuration
{
    [Serializable]
    public class LanlavikServiceConfigurationException : NullReferenceException
    {
        public LanlavikServiceConfigurationException() { }

        public LanlavikServiceConfigurationException(string message) : base(message) { }

        public LanlavikServiceConfigurationException(string message, Exception inner) : base(message, inner) { }

        protected LanlavikServiceConfigurationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        { }
    }
}
