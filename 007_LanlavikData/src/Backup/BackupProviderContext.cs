using System;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Process;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Holds either generate or restore arguments and passes load and update requests on to
    /// handlers set internally.
    /// </summary>
    public class BackupProviderContext
    {
        public GenerateArgs GenerateArgs { get; private set; }
        public RestoreArgs RestoreArgs { get; private set; }
        public EventHandler<BackupProviderContextEventArgs> LoadProcess { get; internal set; }
        public EventHandler<BackupProviderContextEventArgs> UpdateProcess { get; internal set; }
        public BusinessResult BR { get; set; }

        /// <summary>
        /// charge le processus en cours utilisé par le contexte
        /// </summary>
        /// <param name="sender">Objet souhaitant effectuer l'opération</param>
        /// <param name="br">Résultat métier éventuel</param>
        /// <returns>le processus</returns>
        public ProcessStatus GetCurrentProcess(Object sender, out BusinessResult br)
        {
            // A fresh result is returned on every call; violations from the handler are also
            // merged into the shared BR.
            br = new BusinessResult();
            if (GenerateArgs == null && RestoreArgs == null)
            {
                br.Violations.Add(BusinessErrorKinds.DatabaseRef.AccessorProcessLoadError,
                                  BusinessViolationLevel.Error, "Backup.Common.ProcessLoadedBycontextUndefined");
                return null;
            }

            BackupProviderContextEventArgs e = new BackupProviderContextEventArgs();
            if (LoadProcess != null)
            {
                // Generate arguments take priority; they need a description with a non-null Id.
                // A restore without a process (no IdProcess) has none to load.
                if (GenerateArgs != null)
                    e.IdProcess = GenerateArgs.ContainerRootDescription.Id.Value;
                else if (!RestoreArgs.IdProcess.HasValue)
                    return null;
                else
                    e.IdProcess = RestoreArgs.IdProcess.Value;
                LoadProcess(sender, e);
                br.Merge(e.BR);
                BR.Merge(e.BR);
            }
            // If no LoadProcess handler is set this returns null with no violation.
            return e.ProcessStatus;
        }

        /// <summary>
        /// met a jour le processus en cours utilisé par le contexte
        /// </summary>
        /// <param name="sender">Objet souhaitant effectuer l'opération</param>
        /// <param name="processStatus">processus a écrire</param>
        /// <param name="br">Résultat métier éventuel</param>
        public void UpdateCurrentProcess(Object sender, ProcessStatus processStatus, out BusinessResult br)
        {
            br = new BusinessResult();
            if (processStatus == null)
            {
                br.Violations.Add(BusinessErrorKinds.DatabaseRef.AccessorProcessSaveError,
                                  BusinessViolationLevel.Error, "Backup.Common.ProcessUpdatedBycontextUndefined");
                return;
            }

            // A missing UpdateProcess handler makes the update a silent no-op.
            if (UpdateProcess != null)
            {
                BackupProviderContextEventArgs e = new BackupProviderContextEventArgs();
                e.ProcessStatus = processStatus;
                UpdateProcess(sender, e);
                br.Merge(e.BR);
                BR.Merge(e.BR);
            }
        }

        /// <summary>
        /// BR is created here, so Merge on it works unless a caller sets it to null.
        /// </summary>
        public BackupProviderContext(GenerateArgs genArgs)
        {
            this.GenerateArgs = genArgs;
            this.RestoreArgs = null;
            this.BR = new BusinessResult();
        }
        public BackupProviderContext(RestoreArgs restArgs)
        {
            this.GenerateArgs = null;
            this.RestoreArgs = restArgs;
            this.BR = new BusinessResult();
        }
    }
}
