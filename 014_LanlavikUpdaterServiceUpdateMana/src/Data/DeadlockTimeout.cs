/*
 * Arms a timer when constructed: after delaySeconds seconds it writes an error entry to the
 * Application event log. The entry names the operation, the time limit and the id of the thread
 * that built the object. Disposing first cancels the token given to the continuation, so an
 * operation that finishes in time logs nothing.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class DeadlockTimeout : IDisposable
    {
        private readonly CancellationTokenSource _tokenSource;

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Diagnostics.EventLog.WriteEntry(System.String,System.String,System.Diagnostics.EventLogEntryType,System.Int32)")]
        public DeadlockTimeout(int delaySeconds, string operationName)
        {
            // Read here and captured by the lambda because the continuation runs later on another
            // thread, so the entry reports the thread that armed the timer.
            int currentTheadeId = Thread.CurrentThread.ManagedThreadId;
            _tokenSource = new CancellationTokenSource();
            // The delay is given in milliseconds, so 30 seconds becomes 30000 ms; the continuation
            // only runs if the token has not been cancelled by then.
            Task.Delay(delaySeconds * 1000).ContinueWith((task) =>
            {
                EventLog.WriteEntry("Application", String.Format("L'opération de {0} à dépassé le temps alloué de {1} secondes sur le thread {2}", operationName, delaySeconds, currentTheadeId), EventLogEntryType.Error, 1313);
            }, _tokenSource.Token);
        }

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_tokenSource"), SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly"), SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Dispose()
        {
            // Cancel comes before Dispose so the pending continuation is stopped while the source
            // is still usable.
            _tokenSource.Cancel();
            _tokenSource?.Dispose();
        }
    }
}
