using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using Lanlavik.Data;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Package;
using Lanlavik.Data.Process;
using Lanlavik.ServiceModel;

namespace Lanlavik.Backup
{
    /// <summary>
    /// Backup operations of the server, handed on to <see cref="WorkSpaceManager"/> for folder
    /// locations. The server's location is its backup work folder
    /// (<see cref="WorkSpaceManager.GetBackupWorkPath"/>). The processes that clients create are kept
    /// here, and the generate and restore work reads and writes them through its provider context
    /// (<see cref="CreateProviderContext"/>). Web storage has no class that does its work, and its
    /// operations say so.
    /// </summary>
    public class BackupBaseService : ServiceBase, IBackupBaseService
    {
        private const string NoWebStorage = "No class of the back end reaches a web backup storage.";

        /// <summary>
        /// The processes created by the clients, by id.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, ProcessStatus> Processes = new ConcurrentDictionary<Guid, ProcessStatus>();

        /// <summary>
        /// The provider context of the generate or restore work, whose handlers load and update the
        /// process of the register.
        /// </summary>
        internal static BackupProviderContext CreateProviderContext(BackupProviderContext context)
        {
            context.LoadProcess = (sender, e) =>
            {
                BusinessResult<ProcessStatus> process = GetProcess(e.IdProcess);
                e.BR.Merge(process);
                e.ProcessStatus = process.Value;
            };
            context.UpdateProcess = (sender, e) => Processes[e.ProcessStatus.IdProcess] = e.ProcessStatus;
            return context;
        }

        private static BusinessResult<ProcessStatus> GetProcess(Guid idProcess)
        {
            var result = new BusinessResult<ProcessStatus>();
            ProcessStatus process;
            if (Processes.TryGetValue(idProcess, out process))
                result.Value = process;
            else
                result.Violations.Add(BusinessErrorKinds.DatabaseRef.AccessorProcessLoadError, BusinessViolationLevel.Error, "Backup.Common.ProcessLoadedBycontextUndefined");
            return result;
        }

        private static BusinessResult CreateProcess(Guid idProcess)
        {
            Processes[idProcess] = new ProcessStatus { IdProcess = idProcess, State = WorkStateProcessus.Pending, StartingDate = DateTime.Now };
            return new BusinessResult();
        }

        /// <summary>
        /// The server location of the given work folder id; an empty id gives the work folder root.
        /// </summary>
        internal static BackupLocation GetServerLocation(Guid id, string workId)
        {
            return new BackupLocation(id, BackupLocationKind.Server, new BackupLocationDescriptionPath(Environment.MachineName, BackupLocationDescriptionPath.CurrentComputer, WorkSpaceManager.GetBackupWorkPath(workId)));
        }

        public BusinessResult<PackageFileInfoCollection> ResearchPackagesFromServer(BackupLocation location, PackageFilter packageFilter)
        {
            return ResearchMatchPackagesFromServer(location, packageFilter, string.Empty);
        }

        public BusinessResult<PackageFileInfoCollection> ResearchMatchPackagesFromServer(BackupLocation location, PackageFilter packageFilter, string matchFileName)
        {
            var br = new BusinessResult<PackageFileInfoCollection>();
            try
            {
                br.Value = new WorkSpaceManager().ResearchMatchBackupsFrom(location, packageFilter, matchFileName);
            }
            catch (WorkSpaceException exception)
            {
                Diagnostics.Trace.Write(exception);
                br.Violations.Add(BusinessErrorKinds.BackupServices.WorkSpaceServeurError, BusinessViolationLevel.Error, ResourceTypes.Framework, "Backup.ServerErrors.ResearchError_Location");
            }
            return br;
        }

        public BusinessResult<PackageFileInfoCollection> ResearchPackagesFromWeb(BackupLocation location, PackageFilter packageFilter)
        {
            throw new NotSupportedException(NoWebStorage);
        }

        public BusinessResult<PackageFileInfoCollection> ResearchMatchPackagesFromWeb(BackupLocation location, PackageFilter packageFilter, string matchFileName)
        {
            throw new NotSupportedException(NoWebStorage);
        }

        public BusinessResult<bool> DeletePackagesFromServer(Collection<PackageFileInfo> backups)
        {
            var br = new BusinessResult<bool>();
            new WorkSpaceManager().RemoveBackupsFrom(backups, br);
            br.Value = br.IsSuccess;
            return br;
        }

        public BusinessResult<bool> DeletePackagesFromWeb(Collection<PackageFileInfo> backups)
        {
            throw new NotSupportedException(NoWebStorage);
        }

        public BusinessResult<Collection<BackupLocation>> GetLocations()
        {
            return new BusinessResult<Collection<BackupLocation>> { Value = new Collection<BackupLocation> { GetServerLocation(Guid.NewGuid(), null) } };
        }

        public BusinessResult<long> GetAvailableSpaceFromServer(BackupLocation location)
        {
            var br = new BusinessResult<long>();
            br.Value = WorkSpaceManager.GetFreeSpace(location, br);
            return br;
        }

        public BusinessResult<long> GetAvailableSpaceFromWeb(BackupLocation location)
        {
            throw new NotSupportedException(NoWebStorage);
        }

        /// <summary>
        /// The work folder of the package must hold its uncompressed size.
        /// </summary>
        public BusinessResult<bool> ControlFreeSpaceForWorking(ContainerRootDescription description)
        {
            var br = new BusinessResult<bool>();
            long freeSpace = WorkSpaceManager.GetFreeSpace(GetServerLocation(Guid.NewGuid(), description.Id.ToString()), br);
            br.Value = br.IsSuccess && freeSpace >= description.UncompressSize;
            return br;
        }

        public BusinessResult CreateGenerateProcess(Guid idProcess)
        {
            return CreateProcess(idProcess);
        }

        public BusinessResult CreateRestoreProcess(Guid idProcess, ContextConnection contextConnection)
        {
            return CreateProcess(idProcess);
        }

        public BusinessResult<ProcessStatus> GetGenerateProcessStatus(Guid idProcess)
        {
            return GetProcess(idProcess);
        }

        public BusinessResult<ProcessStatus> GetRestoreProcessStatus(Guid idProcess, ContextConnection contextConnection)
        {
            return GetProcess(idProcess);
        }

        public BusinessResult<bool> CancelProcess(Guid idProcess)
        {
            BusinessResult<ProcessStatus> process = GetProcess(idProcess);
            var br = new BusinessResult<bool>();
            br.Merge(process);
            if (process.Value != null)
            {
                process.Value.State = WorkStateProcessus.Canceled;
                br.Value = true;
            }
            return br;
        }

        /// <summary>
        /// A new work folder of the server, where a package can be uploaded or generated.
        /// </summary>
        public BusinessResult<BackupLocation> CreateLocationServer()
        {
            Guid id = Guid.NewGuid();
            return new BusinessResult<BackupLocation> { Value = GetServerLocation(id, id.ToString()) };
        }
    }
}
