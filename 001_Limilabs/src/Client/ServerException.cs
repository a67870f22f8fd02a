/*
 * Exception raised for server errors; its message-taking constructors are internal, and the
 * protected one restores it during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Limilabs.Client {

    [Serializable]
    public class ServerException : Exception {

        internal ServerException (string message) : base(message) { }

        /// <summary>
        /// Braces in format must match args, or string.Format throws FormatException instead.
        /// </summary>
        internal ServerException (string format, params object[] args) :
            base(string.Format(format, args)) {
        }

        internal ServerException (string message, Exception innerException) :
            base(message, innerException) { }

        protected ServerException (SerializationInfo info, StreamingContext context) :
            base(info, context) { }
    }
}
