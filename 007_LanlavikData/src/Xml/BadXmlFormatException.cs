/*
 * Exception for XML in the wrong format. The parameterless constructor takes its message from the
 * framework resources, and the others pass their text and inner exception straight to Exception.
 */
using System;

namespace Lanlavik.Data.Xml
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
    public class BadXmlFormatException : Exception
    {
        public BadXmlFormatException() : base(FrameworkResources.Instance.GetString("Exceptions.BadXmlFormat")) { }

        public BadXmlFormatException(String message) : base(message) { }

        public BadXmlFormatException(String message, Exception innerException) : base(message, innerException) { }
    }
}
