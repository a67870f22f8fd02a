using System;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Exception on backup's access
    /// </summary>
    [Serializable]
    public class WorkSpaceException : Exception
    {
        /// <summary>
        /// override the GetObjectData method to serialize custom values.
        /// </summary>
        /// <param name="info">info</param>
        /// <param name="context">context</param>
        [System.Security.SecurityCritical]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// The special constructor is used to deserialize values.
        /// </summary>
        /// <param name="info">info</param>
        /// <param name="context">context</param>
        protected WorkSpaceException(System.Runtime.Serialization.SerializationInfo info,
           System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Constructor with inner exception
        /// </summary>
        /// <param name="message">The exception message</param>
        /// <param name="innerException">The inner exception</param>
        public WorkSpaceException(string message, Exception innerException) : base(message, innerException)
        { 
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">The exception message</param>
        public WorkSpaceException(string message): base(message) 
        { 
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public WorkSpaceException(): base()
        { 
        }
    }
}
