/*
 * Declares four serializable exception types, each deriving directly from Exception with a
 * message-only constructor; only ServiceManagerNotFoundException can also wrap a cause.
 */
using System;

namespace Lanlavik.ServiceModel
{
    [Serializable]
    public class AddressNotExistException : Exception
    {
        public AddressNotExistException(string message) : base(message) { }
    }

    [Serializable]
    public class ServiceManagerNotFoundException : Exception
    {
        public ServiceManagerNotFoundException(string message) : base(message) { }
        /// <summary>
        /// The cause becomes InnerException, so the lower-level failure stays visible when this one
        /// is thrown in its place.
        /// </summary>
        public ServiceManagerNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }

    [Serializable]
    public class StandardFaultsAttributeException : Exception
    {
        public StandardFaultsAttributeException(string message) : base(message) { }
    }

    [Serializable]
    public class WcfApplicationConfigFileNotFoundException : Exception
    {
        public WcfApplicationConfigFileNotFoundException(string message) : base(message) { }
    }
}
