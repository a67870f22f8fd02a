/*
 * Exception for a missing embedded resource, with the usual constructors: none, a message, a
 * message with an inner cause, and the serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik
{
    /// <summary>
    /// An embedded resource that should be there was not found.
    /// </summary>
    [Serializable]
    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException()
        {
        }

        public ResourceNotFoundException(string message)
            : base(message)
        {
        }

        public ResourceNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data for the [Serializable] type.
        /// </summary>
        protected ResourceNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
