/*
 * Message contract for uploading a local backup, sending the process id, file name, length and
 * connection context as SOAP headers.
 */
using System;
using System.ServiceModel;
using Lanlavik.Data.Backup;
using Lanlavik.ServiceModel.Streaming;

namespace Lanlavik.Backup
{
    [MessageContract]
    public class RequestTransfertFromLocalParameters : StreamParameters
    {
        public RequestTransfertFromLocalParameters()
        {
            IdProcess = Guid.Empty;
            // Starts with a non-null ContextConnection so the header is populated even when the
            // caller never sets it.
            ContextConnection = new ContextConnection();
        }

        [MessageHeader]
        public Guid IdProcess { get; set; }

        [MessageHeader]
        public string FileName { get; set; }

        /// <summary>
        /// Typed as long so files over 2 GB can be described.
        /// </summary>
        [MessageHeader]
        public long CompleteLength { get; set; }

        [MessageHeader]
        public ContextConnection ContextConnection { get; set; }
    }
}
