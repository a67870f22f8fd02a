/*
 * Message contract answering an upload, carrying the storage location as a header beside the
 * inherited result.
 */
using Lanlavik.Data;
using Lanlavik.Data.Backup;
using Lanlavik.ServiceModel.Streaming;
using System.ServiceModel;

namespace Lanlavik.Backup
{
    [MessageContract]
    public class ResponseTransfertFromLocalParameters : ResponseBase
    {
        public ResponseTransfertFromLocalParameters()
        {
            StoredBackupLocation = null;
            // Both start null, so readers must check for null before using either the location or
            // the result.
            Br = null;
        }

        [MessageHeader]
        public BackupLocation StoredBackupLocation { get; set; }
    }
}
