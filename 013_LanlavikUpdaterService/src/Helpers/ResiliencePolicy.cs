/*
 * Builds the single Polly policy through which every update-service call runs: a 61-second
 * pessimistic timeout wrapped inside a circuit breaker. The breaker opens after one timeout and
 * blocks calls for one minute. Timeouts and circuit changes are written to the trace, and a call
 * abandoned by the timeout is logged again when it finally finishes.
 */
using System;
using Polly;
using Polly.CircuitBreaker;
using Polly.Timeout;
using System.Threading.Tasks;

namespace Lanlavik.UpdaterService.Helpers
{
    static class ResiliencePolicy
    {
        /// <summary>
        /// Lazy defers building the wrap until first use; static fields initialize in text order,
        /// so an eager initializer here would read quickFailPolicy and circuitBreakerPolicy while
        /// they are still null.
        /// </summary>
        private static readonly Lazy<Polly.Wrap.PolicyWrap> _webAccessPolicy = new Lazy<Polly.Wrap.PolicyWrap>(() =>
                                                                                                      {
                                                                                                          // The breaker is outermost so that the
                                                                                                          // TimeoutRejectedException raised by the inner
                                                                                                          // timeout reaches it and counts as a failure.
                                                                                                          return Policy.Wrap(circuitBreakerPolicy,
                                                                                                                      quickFailPolicy);
                                                                                                      });

        internal static Polly.Wrap.PolicyWrap WebAccessBreakerPolicy => _webAccessPolicy.Value;

        /// <summary>
        /// The pessimistic strategy stops waiting after secondDelay seconds even if the delegate
        /// ignores cancellation; the delegate keeps running on its task, which is handed to
        /// LogTimedOutException.
        /// </summary>
        internal static readonly TimeoutPolicy quickFailPolicy = Policy.Timeout(secondDelay
                                      , TimeoutStrategy.Pessimistic
                                      , LogTimedOutException);

        private static void LogTimedOutException(Context context, TimeSpan timeSpan, Task task)
        {
            var stopWatch = new Lanlavik.Diagnostics.CpuStopWatch();
            stopWatch.Start();
            // The continuation reports how the abandoned call ended: if faulted, with its base
            // exception, otherwise with the stack trace at the time of logging.
            task.ContinueWith(_ =>
                              {
                                  TimeSpan detruationTotale = stopWatch.TotalDuration + timeSpan;
                                  if (task.IsFaulted)
                                  {
                                      Lanlavik.Diagnostics.Trace.WriteLine("WEBPOLICY : Un appel précédement ignoré par la police de TimeOut s'est terminé en echec après " +(detruationTotale.TotalSeconds + secondDelay).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sec :" + Environment.NewLine + (task.Exception?.GetBaseException()?.ToString() ?? "Pas d'exception"));
                                  }
                                  else
                                  {
                                      Lanlavik.Diagnostics.Trace.WriteLine("WEBPOLICY : Un appel précédement ignoré par la police de TimeOut s'est terminé SANS ECHEC après " + (detruationTotale.TotalSeconds + secondDelay).ToString(System.Globalization.CultureInfo.InvariantCulture) + "sec : " + (Environment.StackTrace ?? String.Empty));
                                  }
                                  stopWatch.Stop();
                              });

        }

        /// <summary>
        /// Only timeouts count: one TimeoutRejectedException opens the circuit for one minute,
        /// while other exceptions pass through without affecting it.
        /// </summary>
        internal static readonly CircuitBreakerPolicy circuitBreakerPolicy = Policy
                                                                              .Handle<TimeoutRejectedException>()
                                                                              .CircuitBreaker(1,
                                                                               new TimeSpan(0, 1, 0),
                                                                               LogOpenCircuit,
                                                                               LogClosedCircuit);

        /// <summary>
        /// Called when a trial call after the break succeeds and the circuit closes again.
        /// </summary>
        private static void LogClosedCircuit()
        {
            Lanlavik.Diagnostics.Trace.WriteLine("WEBPOLICY : Un appel à été passé avec succès, les appels au service de mise à jour ont été réactivée.");
        }

        private const int secondDelay = 61;

        private static void LogOpenCircuit(Exception exception, TimeSpan timeSpan)
        {
            Lanlavik.Diagnostics.Trace.WriteLine("WEBPOLICY : Un appel au service de mise à jour à échoué après un temps de " + secondDelay.ToString(System.Globalization.CultureInfo.InvariantCulture) + " secondes, Tous les appels au services seront ignoré pendant " + timeSpan.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + " secondes");
        }
    }
}
