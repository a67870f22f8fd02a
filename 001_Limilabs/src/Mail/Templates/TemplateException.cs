using System;
using System.Runtime.Serialization;

namespace Limilabs.Mail.Templates
{
    /// <summary>
    /// Template exception.
    /// </summary>
    [Serializable]
    public class TemplateException : Exception
    {
        internal TemplateException(string message) : base(message) { }

        internal TemplateException(string message, Exception exception) : base(message, exception) {}

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateException"/> class.
        /// </summary>
        /// <param name="info">Holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">Contains contextual information about the source or destination.</param>
        protected TemplateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
