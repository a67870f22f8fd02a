/*
 * Follows a running backup process by asking for its state repeatedly until it reaches Canceled,
 * InError or InSuccess. In windows mode it calls DoBeforeStart once and then polls every 500 ms
 * from a DispatcherTimer, stopping the timer once a final state is reported. Otherwise it polls in
 * a blocking loop with one-second sleeps on the calling thread.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Threading;
using Lanlavik.Data.Process;

namespace Lanlavik.Data.Backup
{
    public class OutputLogBackupProcessMonitor : CommandLineBackupProcessMonitor
    {
        /// <summary>
        /// Holds the polling timer in windows mode, and is set to null once a final state is seen.
        /// </summary>
        private DispatcherTimer _dispatcher;
        private Boolean _firstCall;
        private string _titleEnd;

        public OutputLogBackupProcessMonitor(Boolean windowsMode)
            : base(windowsMode)
        {
        }

        public OutputLogBackupProcessMonitor()
        {
            _dispatcher = null;
            _titleEnd = String.Empty;
        }

        protected override void InternalLaunch(String titleStart, String titleEnd, BackupLocationKind? locationKind)
        {
            if (ProcessStatus != null)
            {
                String locationText = String.Empty;
                if (locationKind.HasValue)
                {
                    switch (locationKind.Value)
                    {
                        case BackupLocationKind.Local:
                            locationText = FrameworkResources.Instance.GetStringByLanguage("Backup.Common.Local", CultureInfo.CurrentUICulture);
                            break;
                        case BackupLocationKind.Server:
                            locationText = FrameworkResources.Instance.GetStringByLanguage("Backup.Common.Server", CultureInfo.CurrentUICulture);
                            break;
                        case BackupLocationKind.Web:
                            locationText = FrameworkResources.Instance.GetStringByLanguage("Backup.Common.Web", CultureInfo.CurrentUICulture);
                            break;
                    }
                    if (!String.IsNullOrEmpty(locationText))
                    {
                        locationText = "(" + locationText + ")";
                    }
                }
            }
            _titleEnd = titleEnd;

            if (WindowsMode)
            {
                _firstCall = true;
                if (_firstCall)
                    DoBeforeStart();
                _firstCall = false;
                // This DispatcherTimer constructor starts the timer at once with Send priority.
                // Its ticks run on the dispatcher of the thread calling InternalLaunch, so that
                // thread must pump its dispatcher for polling to happen.
                _dispatcher = new DispatcherTimer(TimeSpan.FromMilliseconds(500), DispatcherPriority.Send, DispatcherTimer_Command,
                                                 Dispatcher.CurrentDispatcher);
            }
            else
            {
                // Blocks the caller until the status is null or final, so a null status returned
                // by a request also ends the loop.
                while (ProcessStatus != null
                    && ProcessStatus.State != WorkStateProcessus.Canceled
                    && ProcessStatus.State != WorkStateProcessus.InError
                    && ProcessStatus.State != WorkStateProcessus.InSuccess)
                {
                    if (CheckCancel())
                    {
                        ProcessStatus = OnRequestCancel();
                    }
                    else
                    {
                        ProcessStatus = OnRequestState();
                    }

                    Thread.Sleep(1000);
                }
            }
        }

        private void DispatcherTimer_Command(Object sender, EventArgs e)
        {
            if (CheckCancel())
            {
                ProcessStatus = OnRequestCancel();
            }
            else
            {
                ProcessStatus = OnRequestState();
            }
            // A null status leaves the timer running, so polling goes on at the next tick.
            if (ProcessStatus != null)
            {
                if (ProcessStatus.State == WorkStateProcessus.Canceled
                    || ProcessStatus.State == WorkStateProcessus.InError ||
                    ProcessStatus.State == WorkStateProcessus.InSuccess)
                {
                    _dispatcher.Stop();
                    _dispatcher = null;
                }
            }
        }

        private bool CheckCancel()
        {
            return false;
        }
    }
}
