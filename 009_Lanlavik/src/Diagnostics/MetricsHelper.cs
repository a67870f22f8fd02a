/*
 * Times named operations with stopwatches keyed by metric name and instance id, and reports the
 * elapsed seconds. Start creates or resumes a stopwatch and Stop pauses it. TrackMetric removes
 * the stopwatch and reports its elapsed time either directly through Trace or through
 * MetricsAggregatorHelper when aggregation is requested. TimeSinceApplicationStart reports the
 * seconds elapsed since the current process started.
 */
using System;
using Lanlavik.Diagnostics.Tracing;

namespace Lanlavik.Diagnostics
{
    public static class MetricsHelper
    {
        private static readonly ConcurrentDictionary<string, int, System.Diagnostics.Stopwatch> _stopWatches = new ConcurrentDictionary<string, int, System.Diagnostics.Stopwatch>();

        public static void TimeSinceApplicationStart(string traceMetricName)
        {
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            if (currentProcess != null)
            {
                // Both times are compared in UTC; a process started 12 seconds ago reports 12.
                Trace.TrackMetric(traceMetricName, (DateTime.UtcNow - currentProcess.StartTime.ToUniversalTime()).TotalSeconds);
            }
        }

        public static void TimeSinceApplicationStart(string metricNamespace, string traceMetricName)
        {
            TimeSinceApplicationStart(metricNamespace + "." + traceMetricName);
        }

        public static void Start(Type type, string metricName, int instanceId = 0)
        {
            if (type == null) { throw new ArgumentNullException("type"); }
            // The name built here, namespace.type.metricName, must match the internal name that
            // TrackMetric(Type, ...) later uses to find the stopwatch. For type Foo.Bar and metric
            // Load, it is "Foo.Bar.Load".
            Start(type.Namespace + "." + type.Name, metricName, instanceId);
        }

        public static void Start(string metricNamespace, string metricName, int instanceId = 0)
        {
            Start(metricNamespace + "." + metricName, instanceId);
        }

        public static void Start(string traceMetricName, int instanceId = 0)
        {
            System.Diagnostics.Stopwatch stopwatch = null;

            // A stopwatch found for the same name and instance is restarted without reset, so
            // repeated Start/Stop pairs add up.
            _stopWatches.TryGetValue(Tuple.Create(traceMetricName, instanceId), out stopwatch);

            if (stopwatch == null)
            {
                stopwatch = new System.Diagnostics.Stopwatch();
                // The three-argument TryAdd wraps the pair in the same Tuple.Create key that
                // TryGetValue uses.
                _stopWatches.TryAdd(traceMetricName, instanceId, stopwatch);
            }

            stopwatch.Start();
        }

        public static void Stop(Type type, string metricName, int instanceId = 0)
        {
            if (type == null) { throw new ArgumentNullException("type"); }
            Stop(type.Namespace + "." + type.Name, metricName, instanceId);
        }

        public static void Stop(string metricNamespace, string metricName, int instanceId = 0)
        {
            Stop(metricNamespace + "." + metricName, instanceId);
        }

        public static void Stop(string traceMetricName, int instanceId = 0)
        {
            System.Diagnostics.Stopwatch stopwatch = null;

            _stopWatches.TryGetValue(Tuple.Create(traceMetricName, instanceId), out stopwatch);

            // Stop only pauses: the entry stays, so a later Start resumes it and TrackMetric can
            // still report it.
            if (stopwatch != null)
            {
                stopwatch.Stop();
            }
        }

        public static void TrackMetric(Type type, string metricName, string windowName, int instanceId = 0)
        {
            Requires.NotNull(type, "type");
            Requires.NotNullOrEmpty(metricName, "metricName");
            Requires.NotNullOrEmpty(windowName, "windowName");
            TraceMetricParameters traceParameters = new TraceMetricParameters();
            traceParameters.Namespace = "Tools";
            traceParameters.Dimensions.Add("Window", windowName);
            // The session id rides along as a dimension, so each session gets its own aggregation
            // key.
            traceParameters.Dimensions.Add(MetricsAggregatorHelper.InternalKeySessionId, AppInsightsTraceListener.AppInsightsSessionId);
            bool aggregate = AppInsightsTraceListener.NeedToAggregate;
            TrackMetric(metricName, traceParameters, type.Namespace + "." + type.Name + "." + metricName, instanceId, aggregate);
        }

        public static void TrackMetric(string metricNamespace, string metricName, int instanceId = 0)
        {
            TraceMetricParameters traceParameters = new TraceMetricParameters();
            traceParameters.Namespace = metricNamespace;
            // No aggregate argument is passed, so this overload reports through Trace directly.
            // The reported name becomes "metricNamespace.metricName" at the prefixing step below.
            TrackMetric(metricName, traceParameters, metricNamespace + "." + metricName, instanceId);
        }

        private static void TrackMetric(string traceMetricName, TraceMetricParameters traceParameters, string internalTraceMetricName, int instanceId = 0, bool aggregate = false)
        {
            System.Diagnostics.Stopwatch stopwatch = null;

            // TryRemove makes each stopwatch report at most once; without a matching Start nothing
            // is tracked.
            _stopWatches.TryRemove(Tuple.Create(internalTraceMetricName, instanceId), out stopwatch);

            if (stopwatch != null)
            {
                //stop stopwatch
                stopwatch.Stop();

                //construct traceMetricName body
                if (!string.IsNullOrEmpty(traceParameters.Namespace))
                {
                    // With Namespace "Tools" and metric "Load", the reported name is "Tools.Load".
                    traceMetricName = traceParameters.Namespace + @"." + traceMetricName; 
                }

                //track metrics
                if (aggregate)
                {
                    // Each call runs Start, but only the first one sets up the 300-second sending
                    // schedule.
                    MetricsAggregatorHelper.Start(300);
                    MetricsAggregatorHelper.TrackMetric(traceMetricName, stopwatch.Elapsed.TotalSeconds, traceParameters);
                }
                else
                {
                    Trace.TrackMetric(traceMetricName, stopwatch.Elapsed.TotalSeconds, traceParameters);
                }
            }
        }
    }

    /// <summary>
    /// Keys are Tuple instances, which compare by value, so two calls with the same pair of keys
    /// reach the same entry.
    /// </summary>
    internal class ConcurrentDictionary<TKey1, TKey2, TValue> : System.Collections.Concurrent.ConcurrentDictionary<Tuple<TKey1, TKey2>, TValue>
    {
        public TValue this[TKey1 key1, TKey2 key2]
        {
            get { return this[Tuple.Create(key1, key2)]; }
            set { this[Tuple.Create(key1, key2)] = value; }
        }

        public bool TryAdd(TKey1 key1, TKey2 key2, TValue value)
        {
            return this.TryAdd(Tuple.Create(key1, key2), value);
        }

        public bool ContainsKey(TKey1 key1, TKey2 key2)
        {
            return this.ContainsKey(Tuple.Create(key1, key2));
        }
    }
}
