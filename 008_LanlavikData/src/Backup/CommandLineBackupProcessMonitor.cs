/*
 * Monitors backup generation and restoration runs without a user interface. Launch records the
 * context and builds a ProcessStatus identified by the generation's container id or the
 * restoration's process id. It also picks localized start and end titles and the location kind,
 * and hands them to InternalLaunch, which does nothing here and is left for subclasses.
 * OnRequestState and OnRequestCancel let a subclass ask listeners for the current status of that
 * context, so they depend on Launch having set it first.
 */
using System;
using System.Globalization;

using Lanlavik.ComponentModel;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Backup;
using Lanlavik.Configuration;
using Lanlavik.Data.Package;
using Lanlavik.Data.Resources;
using Lanlavik.Data.Process;
using Lanlavik.Data.MasterDetail;
using Lanlavik.Resources;
using Lanlavik.Resources.Handling;

namespace Lanlavik.Data.Backup
{
  /// <summary>
  /// Processus de sauvegarde en mode commande ou script (pas de GUI)
  /// </summary>
  public class CommandLineBackupProcessMonitor : IBackupProcessMonitor
  {
    /// <summary>
    /// Fixed at construction; false for the parameterless constructor.
    /// </summary>
    private readonly bool _windowsMode;

    protected bool WindowsMode
    {
      get { return _windowsMode; }
    }

    private ProcessStatus _processStatus;
    public ProcessStatus ProcessStatus
    {
      get { return this._processStatus; }
      set { this._processStatus = value; }
    }

    private BackupContextMonitor _context;
    public BackupContextMonitor Context
    {
      get { return this._context; }
      set { this._context = value; }
    }

    public CommandLineBackupProcessMonitor()
      : this( false )
    {
    }

    public CommandLineBackupProcessMonitor( bool windowsMode )
    {
      _windowsMode = windowsMode;
    }

    public event System.EventHandler<System.EventArgs> Starting;

    /// <summary>
    /// Raises Starting with empty arguments for subclasses to call; nothing is raised when no one
    /// has subscribed.
    /// </summary>
    protected void DoBeforeStart()
    {
      if ( Starting != null )
        Starting( this, new System.EventArgs() );
    }

		public event EventHandler<ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor>> RequestState;

    public event EventHandler<ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor>> RequestCancel;

    public ProcessStatus Launch( BackupContextMonitor context )
    {
      // A null context throws PackageException with an empty message.
      if ( context == null )
        throw new PackageException( "" );

      _context = context;

      // For a context type other than Generation or Restoration, the status stays null, the titles
      // stay empty and no location kind is given, so null is returned after InternalLaunch runs.
      _processStatus = null;
      BackupLocationKind? locationKind = null;
      string titleStart = string.Empty;
      string titleEnd = string.Empty;
      if ( _context.Type == BackupContextMonitorType.Generation )
      {
        _processStatus = new ProcessStatus() { IdProcess = _context.GenArgs.ContainerRootDescription.Id.Value };
        locationKind = _context.GenArgs.LocationToStoreBackup.LocationKind;
        titleStart = FrameworkResources.Instance.GetStringByLanguage( "Backup.Common.ProcessLabelGenerateBackup", CultureInfo.CurrentUICulture );
        titleEnd = FrameworkResources.Instance.GetStringByLanguage( "Backup.Common.ProcessLabelEndGenerateBackup", CultureInfo.CurrentUICulture );
      }
      else if ( _context.Type == BackupContextMonitorType.Restoration )
      {
        _processStatus = new ProcessStatus() { IdProcess = _context.RestArgs.IdProcess.Value };
        locationKind = _context.RestArgs.BackupFileInfo.Location.LocationKind;
        titleStart = FrameworkResources.Instance.GetStringByLanguage( "Backup.Common.ProcessLabelRestoreBackup", CultureInfo.CurrentUICulture );
        titleEnd = FrameworkResources.Instance.GetStringByLanguage( "Backup.Common.ProcessLabelEndRestoreBackup", CultureInfo.CurrentUICulture );
      }

      InternalLaunch(titleStart, titleEnd, locationKind);

      return _processStatus;
    }

    /// <param name="titleStart"></param>
    /// <param name="titleEnd"></param>
    /// <param name="locationKind"></param>
    protected virtual void InternalLaunch(string titleStart, string titleEnd, BackupLocationKind? locationKind)
    {
    }

    /// <returns></returns>
    protected ProcessStatus OnRequestCancel()
    {
      // Listeners receive the launched context and the current status and may replace
      // CurrentValue. Their answer is returned only if the context's BusinessResult reports
      // success; null is returned on failure or when no one listens.
      if ( RequestCancel != null )
      {
        ProcessMonitorRequestEventArgs< ProcessStatus, BackupContextMonitor > eventArgs = new ProcessMonitorRequestEventArgs< ProcessStatus, BackupContextMonitor >();
        eventArgs.Context = _context;
        eventArgs.CurrentValue = this.ProcessStatus;
        RequestCancel( this, eventArgs );
        if ( eventArgs.Context.BusinessResult.IsSuccess )
          return eventArgs.CurrentValue;
        else
          return null;
      }
      else
        return null;
    }

    /// <returns></returns>
    protected ProcessStatus OnRequestState()
    {
      // Same exchange as OnRequestCancel, raised through RequestState.
      if ( RequestState != null )
      {
        ProcessMonitorRequestEventArgs< ProcessStatus, BackupContextMonitor > eventArgs = new ProcessMonitorRequestEventArgs< ProcessStatus, BackupContextMonitor >();
        eventArgs.Context = _context;
        eventArgs.CurrentValue = this.ProcessStatus;
        RequestState( this, eventArgs );
        if ( eventArgs.Context.BusinessResult.IsSuccess )
          return eventArgs.CurrentValue;
        else
          return null;
      }
      else
        return null;
    }
  }
}
