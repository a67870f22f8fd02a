using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// processor to overrite intrumentation key for test environment
    /// </summary>
    internal class InternalKeyTelemetryProcessor : ITelemetryProcessor
    {
        private readonly string _internalApplicationInsightsKey;

        private readonly ITelemetryProcessor _next;

        private readonly bool _isTestEnvironment;

        /// <summary>Initializes a new instance of the <see cref="InternalKeyTelemetryProcessor"/> class.</summary>
        /// <param name="next">The next.</param>
        public InternalKeyTelemetryProcessor(ITelemetryProcessor next, bool isTestEnvironment)
        {
            _internalApplicationInsightsKey = "00000000-0000-0000-0000-000000000000";
            _isTestEnvironment = isTestEnvironment;
            // Process calls next on every item, so a processor must always be supplied.
            _next = next;
        }

        /// <summary>Processes the specified item.</summary>
        /// <param name="item">The item.</param>
        public void Process(ITelemetry item)
        {
            // The key is replaced only in the test environment; otherwise the item passes through
            // unchanged.
            if (_isTestEnvironment)
            {
                item.Context.InstrumentationKey = _internalApplicationInsightsKey;
            }

            // Every item is forwarded, so the chain continues after this processor.
            _next.Process(item);
        }
    }
}
