/*
 * Wraps one traced call to an external system. Each instance gets a fresh 32-hex-digit trace id
 * and a 16-hex-digit span id. Start opens an Application Insights operation only when the trace
 * listener and its instrumentation key are both present, and Stop or disposal closes it.
 * GetTraceParent renders the ids in the W3C traceparent layout, so the receiving service can join
 * the same trace.
 */
using System;
using System.Globalization;

namespace Lanlavik.Progiciel.Data.Documents
{
    internal class Activity : DisposableBase
    {
        private readonly ActivitySource _activitySource;
        private readonly string _activityName;
        private readonly string _traceId;
        private readonly string _spandId;
        /// <summary>
        /// Handle returned by StartOperation, and null when nothing is open. Stop clears it, so a
        /// second Stop does nothing.
        /// </summary>
        private object _operationHolder;

        internal Activity(ActivitySource activitySource, string activityName)
        {
            _activitySource = activitySource;
            _activityName = activityName;
            _traceId = GetNewTraceId();
            _spandId = GetNewSpandId();
        }

        protected override void DisposeUnmanagedResources()
        {
            // After an earlier Stop(false, ...) the handle is already null, so this success stop
            // does nothing and the failure outcome is kept.
            Stop(true);
        }

        private static string GetNewSpandId()
        {
            // The "N" format is 32 hex digits with no hyphens, and the first 16 are kept as the
            // span id.
            return Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        private static string GetNewTraceId()
        {
            return Guid.NewGuid().ToString("N");
        }

        public string ActivityName => _activityName;
        public string TraceId => _traceId;
        public string SpandId => _spandId;

        public Activity Start(string data = "")
        {
            if (IsAppInsightsAvailable())
            {
                _operationHolder = Diagnostics.Tracing.AppInsightsTraceListener.CurrentTraceInstance.StartOperation(ActivityName, TraceId, _activitySource.Target, _activitySource.Type, data);
            }
            return this;
        }

        private static bool IsAppInsightsAvailable()
        {
            return Diagnostics.Tracing.AppInsightsTraceListener.CurrentTraceInstance != null && !string.IsNullOrEmpty(Diagnostics.Tracing.AppInsightsTraceListener.AppInsightsInstrumentationKey);
        }

        public void Stop(bool success = true, string resultCode = "")
        {
            if (IsAppInsightsAvailable() && _operationHolder != null)
            {
                Diagnostics.Tracing.AppInsightsTraceListener.CurrentTraceInstance.StopOperation(_operationHolder, success, resultCode);
                _operationHolder = null;
            }
        }

        public string GetTraceParent()
        {
            return string.Format(CultureInfo.InvariantCulture, "00-{0}-{1}-00", TraceId, SpandId);
        }
    }
}
