/*
 * Message contract asking for a backup to be sent to the client, identified by its process id
 * header.
 */
using System;
using System.ServiceModel;
using Lanlavik.ServiceModel.Streaming;

namespace Lanlavik.Backup
{
    [MessageContract]
    public class RequestTransfertToLocalParameters : ParametersBase
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public RequestTransfertToLocalParameters()
        {
            // Guid.Empty is the value left when no process is assigned.
            IdProcess = Guid.Empty;
        }

        [MessageHeader]
        public Guid IdProcess { get; set; }
    }
}
