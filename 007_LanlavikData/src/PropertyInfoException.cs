using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Thrown when a property name passed by name cannot be found among the wrapped properties; the
    /// protected constructor lets the exception be deserialized across boundaries.
    /// </summary>
    [Serializable]
    public class PropertyInfoException : Exception
    {
        /// <summary>
        /// Fault exception for propertyinfo.
        /// </summary>
        public PropertyInfoException()
        {
        }

        /// <summary>
        /// Fault exception for propertyinfo with message.
        /// </summary>
        public PropertyInfoException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Fault exception for propertyinfo with message and inner exception.
        /// </summary>
        public PropertyInfoException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Fault exception for propertyinfo with info and context for serialization.
        /// </summary>
        protected PropertyInfoException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
