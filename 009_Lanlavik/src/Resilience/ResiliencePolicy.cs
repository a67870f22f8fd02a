using System;
using System.Globalization;
using Polly;
using Polly.CircuitBreaker;
using Polly.Timeout;
using Polly.Wrap;

namespace Lanlavik.Resilience
{
    /// <summary>
    /// Calls to remote web services: a call that times out (61 s) opens the circuit for one minute, during which
    /// calls fail at once (BrokenCircuitException).
    /// </summary>
    public static class ResiliencePolicy
    {
        private const int SecondDelay = 61;

        private static readonly Lazy<PolicyWrap> _webAccessPolicy = new Lazy<PolicyWrap>(() => Policy.Wrap(
            Policy.Handle<TimeoutRejectedException>().CircuitBreaker(1, TimeSpan.FromMinutes(1),
                (exception, delay) => Diagnostics.Trace.WriteLine("WEBPOLICY: call timed out after " + SecondDelay.ToString(CultureInfo.InvariantCulture) + " s, calls refused for " + delay.TotalSeconds.ToString(CultureInfo.InvariantCulture) + " s", Diagnostics.TraceLevel.Warning),
                () => Diagnostics.Trace.WriteLine("WEBPOLICY: call succeeded, calls allowed again", Diagnostics.TraceLevel.Info)),
            Policy.Timeout(SecondDelay, TimeoutStrategy.Pessimistic)));

        public static PolicyWrap WebAccessBreakerPolicy
        {
            get { return _webAccessPolicy.Value; }
        }
    }
}
