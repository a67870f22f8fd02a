using System;

namespace Lanlavik.Exceptions
{
    /// <summary>
    /// 	Exception qui n'est pas considérée comme critique/bloquante.
    /// </summary>
    public class NotCriticalException : Exception
    {
        /// <summary>
        /// 	Initializes a new instance of the <see cref = "NotCriticalException" /> class.
        /// </summary>
        public NotCriticalException()
        {
        }

        /// <summary>
        /// 	Initializes a new instance of the <see cref = "NotCriticalException" /> class.
        /// </summary>
        /// <param name = "message">The message.</param>
        public NotCriticalException(string message) : base(message)
        {

        }

        /// <summary>
        /// 	Initializes a new instance of the <see cref = "NotCriticalException" /> class.
        /// </summary>
        /// <param name = "message">The message.</param>
        /// <param name = "innerException">The inner exception.</param>
        public NotCriticalException(string message, Exception innerException) : base(message, innerException)
        {

        }

        /// <summary>
        /// 	Initializes a new instance of the <see cref = "NotCriticalException" /> class from serialized data.
        /// </summary>
        /// <param name = "info">The serialized data.</param>
        /// <param name = "context">The context of the serialization.</param>
        protected NotCriticalException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
