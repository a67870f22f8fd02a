/*
 * Plain exception carrying a message and optional inner exception, serializable and marked as a
 * data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    [Serializable]
    [DataContract]
    public class BusinessResultException: Exception
    {
        public BusinessResultException()
        {
        }

        public BusinessResultException(string message) : base(message)
        {
        }

        public BusinessResultException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Called by the runtime when a serialized instance is rebuilt.
        /// </summary>
        protected BusinessResultException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
