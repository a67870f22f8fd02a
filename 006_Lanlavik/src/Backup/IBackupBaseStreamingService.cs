/*
 * Declares the WCF streaming contract that moves backup files between the client and the service,
 * each direction with its own request and response message types.
 */
using Lanlavik.ServiceModel;
using System.ServiceModel;

namespace Lanlavik.Backup
{
    [ServiceContract]
    [StandardFaults]
    public interface IBackupBaseStreamingService
    {
        #region Methods
        /// <summary>
        /// Uploads a local backup; the response reports the location where it was stored.
        /// </summary>
        [OperationContract]
        ResponseTransfertFromLocalParameters TransfertBackupFromLocal(RequestTransfertFromLocalParameters requestParameters);

        [OperationContract]
        ResponseTransfertToLocalParameters TransfertBackupToLocal(RequestTransfertToLocalParameters requestParameters);
        #endregion
    }
}
