/*
 * Serializable exception that SingleChannelCaller.Call throws when the caller returns a null or
 * empty serialized response, so a call that gets no reply surfaces as its own exception type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    ///     UnreachableServerException exception
    /// </summary>
    /// <suite>OTF - CrossFire/WCF 2008/04</suite>
    [Serializable]
    public class UnreachableServerException : Exception
    {
        /// <summary>
        ///     Constructeur de UnreachableServerException levant l'exception
        /// </summary>
        public UnreachableServerException()
        {
        }

        public UnreachableServerException(string message) : base(message)
        {
        }

        /// <summary>
        /// Message and inner exception go to the base Exception, so the underlying cause of an
        /// unreachable call can be kept.
        /// </summary>
        public UnreachableServerException(string message, Exception innerException) : base(message, innerException)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Exceptions styles respects")]
        protected UnreachableServerException(SerializationInfo serializationInfo, StreamingContext streamingContext)
        {

        }

    }
}
