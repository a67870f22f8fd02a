/*
 * Declares serializable exception types that add no members beyond their constructors, each taking
 * a message. UnhandledServiceException and ExternalCommunicationException also accept an inner
 * exception to chain a cause. The three NoExternalApplication types derive from
 * ExternalCommunicationException, so a handler for that base also catches them, while every other
 * type here derives directly from Exception.
 */
using System;

namespace Lanlavik.ServiceModel
{
    /// <summary>A service call failed and no retry handled it.</summary>
    [Serializable]
    public class UnhandledServiceException : Exception
    {
        public UnhandledServiceException(string message) : base(message) { }
        /// <summary>
        /// The cause becomes InnerException, keeping the original failure and its stack trace
        /// reachable.
        /// </summary>
        public UnhandledServiceException(string message, Exception innerException) : base(message, innerException) { }
    }

    [Serializable]
    public class AppConfigKeyNotExistException : Exception
    {
        public AppConfigKeyNotExistException(string message) : base(message) { }
    }

    [Serializable]
    public class ApplicationNameNotAvailableException : Exception
    {
        public ApplicationNameNotAvailableException(string message) : base(message) { }
    }

    [Serializable]
    public class BindingNotExistException : Exception
    {
        public BindingNotExistException(string message) : base(message) { }
    }

    /// <summary>
    /// Catching ConfigurationConsistencyException does not catch ConfigurationVersionException or
    /// the other types here: each must be caught by name or through Exception.
    /// </summary>
    [Serializable]
    public class ConfigurationConsistencyException : Exception
    {
        public ConfigurationConsistencyException(string message) : base(message) { }
    }

    [Serializable]
    public class ConfigurationVersionException : Exception
    {
        public ConfigurationVersionException(string message) : base(message) { }
    }

    [Serializable]
    public class ContractAlreadyExistException : Exception
    {
        public ContractAlreadyExistException(string message) : base(message) { }
    }

    [Serializable]
    public class ContractNotExistException : Exception
    {
        public ContractNotExistException(string message) : base(message) { }
    }

    [Serializable]
    public class ExternalCommunicationException : Exception
    {
        public ExternalCommunicationException(string message) : base(message) { }
        /// <summary>
        /// Only the base has this constructor; the three derived types take a message alone, so
        /// they carry no InnerException.
        /// </summary>
        public ExternalCommunicationException(string message, Exception innerException) : base(message, innerException) { }
    }

    [Serializable]
    public class ImplementationNotExistException : Exception
    {
        public ImplementationNotExistException(string message) : base(message) { }
    }

    [Serializable]
    public class InitializeServiceProviderException : Exception
    {
        public InitializeServiceProviderException(string message) : base(message) { }
    }

    [Serializable]
    public class MetaDataActivationException : Exception
    {
        public MetaDataActivationException(string message) : base(message) { }
    }

    /// <summary>
    /// A catch for this type has to come before a catch for ExternalCommunicationException in the
    /// same try, since the reverse order is a compile-time error.
    /// </summary>
    [Serializable]
    public class NoExternalApplicationAcceptingCurrentContextException : ExternalCommunicationException
    {
        public NoExternalApplicationAcceptingCurrentContextException(string message) : base(message) { }
    }

    /// <summary>
    /// Thrown as this type, it is still handled by any catch for ExternalCommunicationException,
    /// like its two siblings.
    /// </summary>
    [Serializable]
    public class NoExternalApplicationFoundException : ExternalCommunicationException
    {
        public NoExternalApplicationFoundException(string message) : base(message) { }
    }

    [Serializable]
    public class NoExternalApplicationRespondingException : ExternalCommunicationException
    {
        public NoExternalApplicationRespondingException(string message) : base(message) { }
    }

    /// <summary>
    /// Shares no base with the external-communication types, so a catch for
    /// ExternalCommunicationException misses it.
    /// </summary>
    [Serializable]
    public class RequestAppDirectoryNotAvailableException : Exception
    {
        public RequestAppDirectoryNotAvailableException(string message) : base(message) { }
    }

    [Serializable]
    public class SetupParameterConfigNotFoundException : Exception
    {
        public SetupParameterConfigNotFoundException(string message) : base(message) { }
    }

    [Serializable]
    public class SpecificAddressNotAvailableException : Exception
    {
        public SpecificAddressNotAvailableException(string message) : base(message) { }
    }

    [Serializable]
    public class SpecificParameterNotAvailableException : Exception
    {
        public SpecificParameterNotAvailableException(string message) : base(message) { }
    }

    /// <summary>A call that needs a valid token came without one.</summary>
    [Serializable]
    public class LanlavikAuthenticationException : Exception
    {
        /// <summary>
        /// Derives directly from Exception, so handlers for ExternalCommunicationException or the
        /// other types here do not catch it.
        /// </summary>
        public LanlavikAuthenticationException(string message) : base(message) { }
    }
}
