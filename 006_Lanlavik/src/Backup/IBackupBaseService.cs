/*
 * Declares the request/reply WCF contract for managing backups: searching, deleting and sizing
 * package files on the server or on the web, and listing or creating backup locations. It also
 * creates, polls and cancels generate and restore processes, each identified by a Guid the caller
 * supplies. Every operation wraps its outcome in a BusinessResult.
 */
using Lanlavik.Data.Backup;
using System.Collections.ObjectModel;
using Lanlavik.Data;
using Lanlavik.Data.Process;
using Lanlavik.Data.Package;
using Lanlavik.ServiceModel;
using System.ServiceModel;

namespace Lanlavik.Backup
{
    [ServiceContract]
    [StandardFaults]
    public interface IBackupBaseService: IServiceBase
    {
        #region Sauvegarde

        /// <summary>
        /// Server and web variants come in pairs taking the same location and filter; the Match
        /// variants add a file name to match against.
        /// </summary>
        [OperationContract]
        BusinessResult<PackageFileInfoCollection> ResearchPackagesFromServer(BackupLocation location, PackageFilter packageFilter);
        [OperationContract]
        BusinessResult<PackageFileInfoCollection> ResearchMatchPackagesFromServer(BackupLocation location, PackageFilter packageFilter, string matchFileName);
        [OperationContract]
        BusinessResult<PackageFileInfoCollection> ResearchPackagesFromWeb(BackupLocation location, PackageFilter packageFilter);
        [OperationContract]
        BusinessResult<PackageFileInfoCollection> ResearchMatchPackagesFromWeb(BackupLocation location, PackageFilter packageFilter, string matchFileName);
        [OperationContract]
        BusinessResult<bool> DeletePackagesFromServer(Collection<PackageFileInfo> backups);
        [OperationContract]
        BusinessResult<bool> DeletePackagesFromWeb(Collection<PackageFileInfo> backups);
        [OperationContract]
        BusinessResult<Collection<BackupLocation>> GetLocations();
        [OperationContract]
        BusinessResult<long> GetAvailableSpaceFromServer(BackupLocation location);
        [OperationContract]
        BusinessResult<long> GetAvailableSpaceFromWeb(BackupLocation location);
        /// <summary>
        /// Checks a container description against the free working space and reports the answer as
        /// a bool.
        /// </summary>
        [OperationContract]
        BusinessResult<bool> ControlFreeSpaceForWorking(Data.Package.ContainerRootDescription description);
        /// <summary>
        /// The Guid passed here is the one later given to the status and cancel operations.
        /// </summary>
        [OperationContract]
        BusinessResult CreateGenerateProcess(System.Guid idProcess);
        /// <summary>
        /// Restore calls carry a ContextConnection in addition to the process Guid, both at
        /// creation and when polling status.
        /// </summary>
        [OperationContract]
        BusinessResult CreateRestoreProcess(System.Guid idProcess, ContextConnection contextConnection);
        [OperationContract]
        BusinessResult<ProcessStatus> GetGenerateProcessStatus(System.Guid idProcess);
        [OperationContract]
        BusinessResult<ProcessStatus> GetRestoreProcessStatus(System.Guid idProcess, ContextConnection contextConnection);
        /// <summary>
        /// Cancel takes only the Guid and has no generate or restore variant.
        /// </summary>
        [OperationContract]
        BusinessResult<bool> CancelProcess(System.Guid idProcess);
        [OperationContract]
        BusinessResult<BackupLocation> CreateLocationServer();
        #endregion
    }
}
