using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Exception that holds the result of a failed validation process.
    /// </summary>
    /// <seealso cref="BusinessResult"/>
    /// <seealso cref="Exception"/>
    /// <seealso cref="Lanlavik.Exceptions.NotCriticalException"/>
    [Serializable]
    public sealed class ValidationViewException : Lanlavik.Exceptions.NotCriticalException
    {
        /// <summary>
        /// Null when the instance was built from one of the message-only constructors.
        /// </summary>
        private readonly BusinessResult _businessResult;
        
        /// <summary>
        /// Initializes a new instance of the <c>ValidationViewException </c> class with no message.
        /// </summary>
        public ValidationViewException():
            this(string.Empty){
        }

        /// <summary>
        /// Initializes a new instance of the <c>ValidationViewException </c> class with a failure message passed as a <c>string</c>.
        /// </summary>
        /// <param name="message">Text message passed to the base constructor.</param>
        public ValidationViewException(string message):
            this((BusinessResult)null, message){
        }

        /// <summary>
        /// Initializes a new instance of the <c>ValidationViewException </c> class with a failure message and a WrapException passed as a <c>string</c>.
        /// </summary>
        /// <param name="message">Text message passed to the base constructor.</param>
        /// <param name="exception">Text message passed to the base constructor.</param>
        public ValidationViewException(string message, Exception exception):
            this((BusinessResult)null, message, exception){
        }

        /// <summary>
        /// Initializes a new instance of the <c>ValidationViewException </c> class with a <see cref="BusinessResult"/> passed as a <c>BusinessResult</c>.
        /// </summary>
        /// <param name="businessResult">Result object to be passed to the process owner thread.</param>
        public ValidationViewException(BusinessResult businessResult):
            this(businessResult, businessResult.AllErrors()[0].Message){
        }

        /// <summary>
        /// Initializes a new instance of the <c>ValidationViewException </c> class with a <see cref="BusinessResult"/> and a failure message passed as a <c>BusinessResult and string</c>
        /// </summary>
        /// <param name="businessResult">Result object to be passed to the process owner thread.</param>
        /// <param name="message">Text message passed to the base constructor.</param>
        public ValidationViewException(BusinessResult businessResult, string message):
            base(message)
        {
            this._businessResult = businessResult;
        }

        /// <summary>
        /// Initializes a new instance of the <c>ValidationViewException </c> class with a <see cref="BusinessResult"/> and a failure message passed as a <c>BusinessResult and string</c>
        /// </summary>
        /// <param name="businessResult">Result object to be passed to the process owner thread.</param>
        /// <param name="message">Text message passed to the base constructor.</param>
        /// <param name="exception">Text message passed to the base constructor.</param>
        public ValidationViewException(BusinessResult businessResult, string message, Exception exception):
            base(message, exception)
        {
            this._businessResult = businessResult;
        }

        /// <summary>
        /// Initializes a new instance of the <c>ValidationViewException </c> class from a serialized object (the SerializationInfo), within the specified context.
        /// </summary>
        /// <param name="info">Object that holds the information and serialized data.</param>
        /// <param name="context">Object that describes the context information about the origin and destination of the exception.</param>
        private ValidationViewException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context):
            base(info, context)
        {
        }

        /// <summary>
        /// Sets the <see cref="SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">Object that holds the information and serialized data.</param>
        /// <param name="context">Object that describes the context information about the origin and destination of the exception.</param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        [System.Security.SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Only base data is written; the business result is not serialized and is lost across
            // a serialization round trip.
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Gets the <see cref="BusinessResult"/> held by the exception.
        /// </summary>
        /// <value>Always the <see cref="BusinessResult"/> that allows BusinessResult view to process the result.</value>
        public BusinessResult BusinessResult
        {
            get
            {
                return this._businessResult;
            }
        }
    }

    /// <summary>
    /// Exception that should have corresponding to IW Warning significance.
    /// </summary>	
    /// <remarks>
    /// <para>Use this exception if you want to return an 'unforeseen' exception or warning to the user.</para>
    /// <para>Please consider this class obsolete.</para>
    /// </remarks>
    /// <seealso cref="Exception"/>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable")]
    public class IWWarningException : System.ComponentModel.WarningException
    {
        /// <summary>
        /// Initializes a new instance of the <c>IWWarningException</c> class with no message.
        /// </summary>
        public IWWarningException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>IWWarningException</c> class with a failure message passed as a <c>string</c>.
        /// </summary>
        /// <param name="message">Text message passed to the base constructor.</param>
        public IWWarningException(String message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>IWWarningException</c> class with a failure message and a WrapException passed as a <c>string</c>.
        /// </summary>
        /// <param name="message">Text <c>string</c> message passed to the base constructor.</param>
        /// <param name="innerException">Inner exception correspondung to the defect.</param>
        public IWWarningException(String message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>IWWarningException</c> class from a serialized object (the SerializationInfo), within the specified context.
        /// </summary>
        /// <param name="info">Object that holds the information and serialized data.</param>
        /// <param name="context">Object that describes the context information about the origin and destination of the exception.</param>
        protected IWWarningException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
