/*
 * Carries the arguments of one backup generation or restore run, together with a BusinessResult
 * that collects its outcome. Each public constructor checks its argument, records in Type which
 * kind of run it is, and sets that argument's TransfertActivity to false. GenArgs or RestArgs
 * stays null for the other kind of run.
 */
using System;

namespace Lanlavik.Data.Backup
{
    public class BackupContextMonitor
    {
        public GenerateArgs GenArgs { get; private set; }

        public RestoreArgs RestArgs { get; private set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
        public BackupContextMonitorType Type { get; private set; }

        #region Constructeur

        /// <summary>
        /// Both public constructors chain here, so BusinessResult is never null whichever kind of
        /// run is built.
        /// </summary>
        private BackupContextMonitor()
        {
            GenArgs = null;
            RestArgs = null;
            BusinessResult = new BusinessResult();
        }

        public BackupContextMonitor(GenerateArgs genArgs) : this()
        {
            // A null argument, a missing storage location or a container root without an Id aborts
            // construction with a localized internal backup error.
            if (genArgs == null || genArgs.LocationToStoreBackup == null || !genArgs.ContainerRootDescription.Id.HasValue)
            {
                throw new Package.PackageException(FrameworkResources.Instance.GetStringByLanguage("Backup.Common.InternalErrorBackup", System.Globalization.CultureInfo.CurrentUICulture));
            }

            GenArgs = genArgs;
            Type = BackupContextMonitorType.Generate;
            GenArgs.TransfertActivity = false;
        }

        public BackupContextMonitor(RestoreArgs restArgs) : this()
        {
            // A restore needs the backup file, its location and its container root Id; if any of
            // them is missing, construction aborts with the same localized error.
            if (restArgs == null || restArgs.BackupFileInfo == null || restArgs.BackupFileInfo.Location == null || !restArgs.BackupFileInfo.ContainerRootDescription.Id.HasValue)
            {
                throw new Package.PackageException(FrameworkResources.Instance.GetStringByLanguage("Backup.Common.InternalErrorBackup", System.Globalization.CultureInfo.CurrentUICulture));
            }

            RestArgs = restArgs;
            RestArgs.TransfertActivity = false;
            Type = BackupContextMonitorType.Restore;
        }

        #endregion

        #region Public properties

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Br")]
        public BusinessResult BusinessResult { get; set; }

        #endregion
    }
}
