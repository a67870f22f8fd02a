using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Exception used when <see cref="TryLocateDatabaseConnectionStringRule"/> detect several database name on different instance in the machine
    /// </summary>
    [Serializable()]
    public class DuplicateDatabaseNameFoundException : Exception
    {
        
        /// <summary>
        /// Create <see cref="DuplicateDatabaseNameFoundException"/>
        /// </summary>
        public DuplicateDatabaseNameFoundException() : base() { }
        /// <summary>
        /// Create <see cref="DuplicateDatabaseNameFoundException"/>
        /// </summary>
        /// <param name="message"></param>
        public DuplicateDatabaseNameFoundException(string message) : base(message) { }
        /// <summary>
        /// Create <see cref="DuplicateDatabaseNameFoundException"/>
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        public DuplicateDatabaseNameFoundException(string message, Exception exception) : base(message, exception) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateDatabaseNameFoundException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected DuplicateDatabaseNameFoundException(SerializationInfo info, 
                                        StreamingContext context) :
                                            base(info, context) { }
    }
}
