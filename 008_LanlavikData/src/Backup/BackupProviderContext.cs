/*
 * Holds the arguments of one backup run, either a generation or a restore, and lets a provider
 * read or save its process state through two event delegates set inside the assembly.
 * GetCurrentProcess picks the process id from whichever argument set is present, raises
 * LoadProcess, and returns the status the handler wrote into the event args. UpdateCurrentProcess
 * hands a status to UpdateProcess the same way. Both merge the handler's result into the out
 * result and also into BR, so BR accumulates the violations of every call made on this context.
 */
using System;
using System.Linq;

using Lanlavik.Data;
using Lanlavik.Data.Process;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Context of a backup provider
    /// </summary>
    public class BackupProviderContext
    {
        public GenerateArgs GenerateArgs { get; private set; }
        public RestoreArgs RestoreArgs { get; private set; }

        /// <summary>
        /// Delegate calling the event of load
        /// </summary>
        public EventHandler<BackupProviderContextEventArgs> LoadProcess { get; internal set; }

        /// <summary>
        /// Delegate calling the event of update
        /// </summary>
        public EventHandler<BackupProviderContextEventArgs> UpdateProcess { get; internal set; }

        public BusinessResult BR { get; set; }

        /// <summary>
        /// Get the current process from a context
        /// </summary>
        /// <param name="sender">Provider</param>
        /// <param name="br">Business result</param>
        /// <returns>Current process state</returns>
        public ProcessStatus GetCurrentProcess(object sender, out BusinessResult br)
        {
            br = new BusinessResult();
            // With neither argument set there is no process to identify, so an error violation is
            // added and null is returned.
            if (this.GenerateArgs == null && this.RestoreArgs == null)
            {
                br.Violations.Add(BusinessErrorKinds.DatabaseRef.AccessorProcessLoadError, BusinessViolationLevel.ERROR, "Backup.Common.ProcessLoadedBycontextUndefined");
                return null;
            }
            else
            {
                BackupProviderContextEventArgs args = new BackupProviderContextEventArgs();

                // With no load handler wired, the fresh event args is returned untouched, br stays
                // empty and BR is not changed.
                if (this.LoadProcess != null)
                {
                    if (this.GenerateArgs != null)
                    {
                        args.IdProcess = this.GenerateArgs.ContainerRootDescription.Id.Value;
                    }
                    else if (this.RestoreArgs != null)
                    {
                        // IdProcess is a nullable Guid, so a restore context whose id was never
                        // set throws here instead of raising the event.
                        args.IdProcess = this.RestoreArgs.IdProcess.Value;
                    }

                    this.LoadProcess.Invoke(sender, args);
                    br.Merge(args.BR);

                    this.BR.Merge(args.BR);
                }

                return args.ProcessStatus;
            }
        }

        /// <summary>
        /// Update the current process from a context
        /// </summary>
        /// <param name="sender">Provider</param>
        /// <param name="processStatus">state of the processus</param>
        /// <param name="br">Business result</param>
        public void UpdateCurrentProcess(object sender, ProcessStatus processStatus, out BusinessResult br)
        {
            br = new BusinessResult();
            // A null status is rejected with an error violation; with no update handler the call
            // does nothing and br stays empty.
            if (processStatus == null)
            {
                br.Violations.Add(BusinessErrorKinds.DatabaseRef.AccessorProcessSaveError, BusinessViolationLevel.ERROR, "Backup.Common.ProcessUpdatedBycontextUndefined");
            }
            else if (this.UpdateProcess != null)
            {
                BackupProviderContextEventArgs args = new BackupProviderContextEventArgs();
                args.ProcessStatus = processStatus;

                this.UpdateProcess.Invoke(sender, args);
                br.Merge(args.BR);

                this.BR.Merge(args.BR);
            }
        }

        /// <summary>
        /// The two constructors keep the argument sets exclusive: exactly one is assigned, the
        /// other stays null, and BR starts empty.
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
