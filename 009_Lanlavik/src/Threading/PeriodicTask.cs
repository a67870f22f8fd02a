/*
 * Repeats an action until cancellation. It checks the token before each run and waits the period
 * after it, so runs start apart by their own duration plus the period.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lanlavik.Threading
{
    /// <summary>Runs an action again and again, waiting the period after each run, until cancelled.</summary>
    public static class PeriodicTask
    {
        public static Task Run(Action action, TimeSpan period)
        {
            return Run(action, period, CancellationToken.None);
        }

        public static async Task Run(Action action, TimeSpan period, CancellationToken cancellationToken)
        {
            Requires.NotNull(action, nameof(action));
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // The exception is traced, not rethrown, so one failing run does not end the
                    // loop.
                    Diagnostics.Trace.Write(ex, "PeriodicTask", Diagnostics.TraceLevel.Warning);
                }
                // Cancelling during this wait makes Task.Delay throw, so the returned task ends
                // cancelled rather than completed.
                await Task.Delay(period, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
