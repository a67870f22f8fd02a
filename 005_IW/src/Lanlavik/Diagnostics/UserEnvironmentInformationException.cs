/*
 * Exception type that adds no members to Exception. Its four constructors pass a message, an inner
 * exception or serialization data to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// Exception dans la gestion 
    /// </summary>
    [Serializable]
    public class UserEnvironmentInformationException : Exception
    {
        public UserEnvironmentInformationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Called by the runtime serializer when a [Serializable] instance is deserialized.
        /// </summary>
        protected UserEnvironmentInformationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public UserEnvironmentInformationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public UserEnvironmentInformationException()
        {
        }
    }
}
