using System;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Package;
using Lanlavik.ServiceModel;

namespace Lanlavik.Backup
{
    /// <summary>
    /// Generates and restores packages by the backup providers registered in the service host
    /// (<see cref="BackupRegisterAttribute.RegisterClassList"/>). The calls are one-way: a failure
    /// reaches the service's error handler, not the caller.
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
            string package = new ContainerProviderManager(BackupRegisterAttribute.RegisterClassList) { ProviderContext = new BackupProviderContext(args) }
                .GenerateContainer(description, ((BackupLocationDescriptionPath)workLocation.LocationDescription).Path);
            new BackupLocationManager().Store(new PackageFileInfo(description, workLocation, package), args.LocationToStoreBackup, args.VerifyMedium);
        }

        public void Restore(RestoreArgs args)
        {
            string package = args.BackupFileInfo.FileName;
            new ContainerProviderManager(BackupRegisterAttribute.RegisterClassList) { ProviderContext = new BackupProviderContext(args) }
                .RestoreContainer(ContainerRootHelper.LoadDescriptionFromPackage(package), package);
        }
    }
}
