/*
 * Exception type for update download failures. It offers the usual message and inner-exception
 * constructors, plus the serialization constructor that lets a [Serializable] exception be
 * rebuilt.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.UpdaterService.UpdateManager
{
    [Serializable]
    public class UpdateDownloaderException : Exception
    {
        public UpdateDownloaderException()
        {
        }

        public UpdateDownloaderException(string message) : base(message)
        {
        }

        public UpdateDownloaderException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Called by runtime serialization to rebuild the exception from stored data.
        /// </summary>
        protected UpdateDownloaderException(SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
