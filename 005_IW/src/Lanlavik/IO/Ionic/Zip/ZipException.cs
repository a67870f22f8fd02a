using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace Lanlavik.IO.Ionic.Zip
{
    /// <summary>
    ///   An exception class for errors handling zip files.
    /// </summary>
    ///
    /// <remarks>
    /// <para>
    ///   The methods and properties of the <see cref="ZipFile"/> class can
    ///   throw a plain old <see cref="Exception"/>, under some circumstances;
    ///   those are noted separately.  In addition, The methods in that class
    ///   can throw a <see cref="ZipException"/>.  Since <see
    ///   cref="ZipException"/> is a subclass of <see cref="Exception"/>, your
    ///   applications should be prepared to catch <see cref="Exception"/> in cases
    ///   where <see cref="ZipException"/> might be thrown.
    /// </para>
    /// </remarks>
    [Serializable]
    [Guid("ebc25cf6-9120-4283-b972-0e5520d00006")]
    // Per Microsoft's guidelines, all public exception types have to provide the 4
    // constructors below.
    public class ZipException : System.Exception
    {
        /// <summary>
        /// Default ctor.
        /// </summary>
        public ZipException() : base() { }

        /// <summary>
        /// Come on, you know how to use this.
        /// </summary>
        public ZipException(String message) : base(message) { }

        /// <summary>
        /// Come on, you know how to use this.
        /// </summary>
        public ZipException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Come on, you know how to use this.
        /// </summary>
        protected ZipException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
