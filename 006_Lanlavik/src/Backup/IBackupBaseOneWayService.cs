/*
 * Declares WCF one-way operations that start backup generation and restore, with standard faults
 * declared on the contract.
 */
using Lanlavik.Data.Backup;
using Lanlavik.ServiceModel;
using System.ServiceModel;

namespace Lanlavik.Backup
{
    [ServiceContract]
    [StandardFaults]
    public interface IBackupBaseOneWayService
    {
        /// <summary>
        /// One-way means the caller gets no reply, so progress must be observed some other way.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Generate(GenerateArgs args);

        [OperationContract(IsOneWay = true)]
        void Restore(RestoreArgs args);
    }
}
