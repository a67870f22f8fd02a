using System;
using Lanlavik.ComponentModel;
using Lanlavik.Data.Process;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Moniteur d'une sauvegarde ou d'une restauration en cours.
    /// </summary>
    public interface IBackupProcessMonitor
    {
        /// <summary>Lance le suivi du processus décrit par le contexte.</summary>
        ProcessStatus Launch(BackupContextMonitor context);
        /// <summary>État courant du processus.</summary>
        ProcessStatus ProcessStatus { get; }
        /// <summary>Contexte du processus.</summary>
        BackupContextMonitor Context { get; }
        event EventHandler<EventArgs> Starting;
        event EventHandler<ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor>> RequestState;
        event EventHandler<ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor>> RequestCancel;
    }
}
