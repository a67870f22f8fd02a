/*
 * Base process monitor for backups run without a GUI host. Launch stores the context and builds a
 * ProcessStatus keyed by the run's process id. It picks localized start and end titles for
 * generation or restore and passes them, with the location kind, to the InternalLaunch hook, which
 * does nothing here. Subclasses then use OnRequestState and OnRequestCancel to ask subscribers for
 * an updated status, and DoBeforeStart to announce the start.
 */
using System;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Package;
using Lanlavik.Data.Process;
using Lanlavik.Diagnostics;
using Lanlavik.ComponentModel;
using Lanlavik.Text;

namespace Lanlavik.Data.Backup
{
	public class CommandLineBackupProcessMonitor : IBackupProcessMonitor
	{
		// Fields
		private readonly bool _windowsMode;
		private ProcessStatus _processStatus;
		private BackupContextMonitor _context;

		// Properties
		protected bool WindowsMode
		{
			get
			{
				return _windowsMode;
			}
		}

		#region IBackupProcessMonitor Membres

		public ProcessStatus ProcessStatus
		{
			get { return _processStatus; }
			set { _processStatus = value; }
		}

		public BackupContextMonitor Context
		{
			get { return _context; }
			set { _context = value; }
		}

		#endregion

		// Constructors / Destructor
		public CommandLineBackupProcessMonitor()
			: this(false)
		{
		}

		public CommandLineBackupProcessMonitor(bool windowsMode)
		{
			// Fixed at construction; subclasses read it through WindowsMode.
			_windowsMode = windowsMode;
		}

		// Events
		public event EventHandler<EventArgs> Starting;

		// Methods
		protected void DoBeforeStart()
		{
			if (Starting != null)
			{
				Starting(this, new EventArgs());
			}
		}

		public event EventHandler<ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor>> RequestState;

		public event EventHandler<ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor>> RequestCancel;

		public ProcessStatus Launch(BackupContextMonitor context)
		{
			if (context == null)
			{
				// A null context is rejected with an empty message.
				throw new Package.PackageException("");
			}

			_context = context;
			// Cleared first, so a context of neither type returns null, with empty titles and no
			// location kind.
			_processStatus = null;
			BackupLocationKind? backupLocationKind = null;
			string titleStart = string.Empty;
			string titleEnd = string.Empty;
			

			if (_context.Type == BackupContextMonitorType.Generate)
			{
				// Generation takes its id from the container root, which the context's constructor
				// has checked has a value; restore uses RestArgs.IdProcess.
				_processStatus = new ProcessStatus { IdProcess = _context.GenArgs.ContainerRootDescription.Id.Value };
				backupLocationKind = _context.GenArgs.LocationToStoreBackup.LocationKind;
				titleStart = FrameworkResources.Instance.GetStringByLanguage("Backup.Common.ProcessLabelGenerateBackup", System.Globalization.CultureInfo.CurrentUICulture);
				titleEnd = FrameworkResources.Instance.GetStringByLanguage("Backup.Common.ProcessLabelEndGenerateBackup", System.Globalization.CultureInfo.CurrentUICulture);
			}
			else if (_context.Type == BackupContextMonitorType.Restore)
			{
				_processStatus = new ProcessStatus { IdProcess = _context.RestArgs.IdProcess.Value };
				backupLocationKind = _context.RestArgs.BackupFileInfo.Location.LocationKind;
				titleStart = FrameworkResources.Instance.GetStringByLanguage("Backup.Common.ProcessLabelRestoreBackup", System.Globalization.CultureInfo.CurrentUICulture);
				titleEnd = FrameworkResources.Instance.GetStringByLanguage("Backup.Common.ProcessLabelEndRestoreBackup", System.Globalization.CultureInfo.CurrentUICulture);
			}

			InternalLaunch(titleStart, titleEnd, backupLocationKind);

			// Returns the field, so a status set by InternalLaunch through ProcessStatus is what
			// the caller gets.
			return _processStatus;
		}

		/// <summary>
		/// Override point that receives the localized titles and the location kind; the base
		/// version does nothing.
		/// </summary>
		protected virtual void InternalLaunch(string titleStart, string titleEnd, BackupLocationKind? locationKind)
		{           
		}


		/// <summary>
		/// Lets subscribers cancel the run. They receive the context and the current status and may
		/// replace CurrentValue. That value is returned only when the context's BusinessResult is
		/// still a success; otherwise, or with no subscriber, null is returned.
		/// </summary>
		protected ProcessStatus OnRequestCancel()
		{
			if (RequestCancel != null)
			{
				ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor> args = new ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor>();
				args.Context = _context;
				args.CurrentValue = ProcessStatus;

				RequestCancel(this, args);

				if (args.Context.BusinessResult.IsSuccess)
				{
					return args.CurrentValue;
				}

				return null;
			}

			return null;
		}

		/// <summary>
		/// Works like OnRequestCancel but for a state refresh: with no subscriber or a failed
		/// BusinessResult it returns null.
		/// </summary>
		protected ProcessStatus OnRequestState()
		{
			if (RequestState != null)
			{
				ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor> args = new ProcessMonitorRequestEventArgs<ProcessStatus, BackupContextMonitor>();
				args.Context = _context;
				args.CurrentValue = ProcessStatus;

				RequestState(this, args);

				if (args.Context.BusinessResult.IsSuccess)
				{
					return args.CurrentValue;
				}

				return null;
			}

			return null;
		}
	}
}
