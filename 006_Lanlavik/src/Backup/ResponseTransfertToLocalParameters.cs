/*
 * Message contract returning a backup to the client, adding its full length as a header.
 */
using System.ServiceModel;
using Lanlavik.ServiceModel.Streaming;

namespace Lanlavik.Backup
{
    [MessageContract]
    public class ResponseTransfertToLocalParameters : StreamResponse
    {
        public ResponseTransfertToLocalParameters()
        {
            // Both the result and the stream start null until the service fills them.
            Br = null;
            Stream = null;
        }

        [MessageHeader]
        public long CompleteLength { get; set; }
    }
}
