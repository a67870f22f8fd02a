using System;
using Lanlavik.Data;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Package;
using Lanlavik.Data.Process;
using Lanlavik.ServiceModel;

namespace Lanlavik.Backup
{
    /// <summary>
    /// Generates and restores packages by the backup providers registered in the service host
    /// (<see cref="BackupRegisterAttribute.RegisterClassList"/>). The calls are one-way: a failure
    /// reaches the service's error handler, not the caller, and the state of the work is written to
    /// the process that the caller created with <see cref="BackupBaseService"/> (the package's id for
    /// a generation, <see cref="RestoreArgs.IdProcess"/> for a restore).
    /// </summary>
    public class BackupBaseOneWayService : ServiceBase, IBackupBaseOneWayService
    {
        /// <summary>
        /// Generates the package in the work folder of its id, then stores it in the requested location.
        /// </summary>
        public void Generate(GenerateArgs args)
        {
            ContainerRootDescription description = args.ContainerRootDescription;
            BackupLocation workLocation = BackupBaseService.GetServerLocation(Guid.NewGuid(), description.Id.ToString());
            BackupProviderContext context = BackupBaseService.CreateProviderContext(new BackupProviderContext(args));
            Run(context, () =>
            {
                string package = new ContainerProviderManager(BackupRegisterAttribute.RegisterClassList) { ProviderContext = context }
                    .GenerateContainer(description, ((BackupLocationDescriptionPath)workLocation.LocationDescription).Path);
                new BackupLocationManager().Store(new PackageFileInfo(description, workLocation, package), args.LocationToStoreBackup, args.VerifyMedium);
            });
        }

        public void Restore(RestoreArgs args)
        {
            string package = args.BackupFileInfo.FileName;
            BackupProviderContext context = BackupBaseService.CreateProviderContext(new BackupProviderContext(args));
            Run(context, () => new ContainerProviderManager(BackupRegisterAttribute.RegisterClassList) { ProviderContext = context }
                .RestoreContainer(ContainerRootHelper.LoadDescriptionFromPackage(package), package));
        }

        /// <summary>
        /// Runs the work, its process (when the caller created one) running, then in success or in error.
        /// </summary>
        private static void Run(BackupProviderContext context, Action work)
        {
            SetState(context, WorkStateProcessus.Running);
            try
            {
                work();
            }
            catch
            {
                SetState(context, WorkStateProcessus.InError);
                throw;
            }
            SetState(context, WorkStateProcessus.InSuccess);
        }

        private static void SetState(BackupProviderContext context, WorkStateProcessus state)
        {
            BusinessResult br;
            ProcessStatus process = context.GetCurrentProcess(context, out br);
            if (process == null) return;
            process.State = state;
            context.UpdateCurrentProcess(context, process, out br);
        }
    }
}
