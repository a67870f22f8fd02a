/*
 * Aggregates timing samples in memory and sends them as periodic summary metrics.
 * MetricsAggregatorHelper keeps one MetricsAggregator per key, built from the metric name and its
 * dimensions, in a front buffer that TrackMetric writes to. A periodic task started once by Start
 * calls SendMetrics, which swaps the front and back buffers. Each aggregator in the back buffer is
 * then turned into one GenericMetricTelemetry carrying min, max, sum, standard deviation and
 * count, and passed to the output adapter before that buffer is cleared. When the trace level is
 * Notification, TrackMetric skips aggregation and sends each value at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using Lanlavik.Diagnostics.Tracing;
using System.Linq;

namespace Lanlavik.Diagnostics
{
    internal class MetricsAggregator
    {
        /// <summary>
        /// Name and parameters are fixed when the aggregator is created and reused for every
        /// summary it produces; only the sample list changes.
        /// </summary>
        private readonly string _traceMetricName = "";
        private readonly TraceMetricParameters _traceMetricParameters = null;
        private readonly List<double> _values = new List<double>();

        /// <summary>Initializes a new instance of the <see cref="MetricsAggregator"/> class.</summary>
        /// <param name="traceMetricName">Name of the trace metric.</param>
        /// <param name="totalSeconds">The total seconds.</param>
        /// <param name="traceParameters">The trace parameters.</param>
        internal MetricsAggregator(string traceMetricName, double totalSeconds, TraceMetricParameters traceParameters)
        {
            _traceMetricName = traceMetricName;
            _traceMetricParameters = traceParameters;
            // The first sample is stored at construction, so a new aggregator already has Count 1.
            _values.Add(totalSeconds);
        }

        /// <summary>Gets the key.</summary>
        /// <param name="traceMetricName">Name of the trace metric.</param>
        /// <param name="traceParameters">The trace parameters.</param>
        /// <returns></returns>
        internal static string GetKey(string traceMetricName, TraceMetricParameters traceParameters)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(traceMetricName);
            // Every dimension is added in the dictionary's enumeration order, so name "Load" with
            // Window=Main gives "Load_Window=Main". Samples with the same name and dimension
            // values share one aggregator.
            foreach (KeyValuePair<string, string> dimension in traceParameters.Dimensions)
            {
                stringBuilder.AppendFormat("_{0}={1}", dimension.Key, dimension.Value);
            }

            return stringBuilder.ToString();
        }
        
        /// <summary>Adds the specified value.</summary>
        /// <param name="value">The value.</param>
        internal void Add(double value)
        {
            _values.Add(value);
        }

        /// <summary>Clears this instance.</summary>
        internal void Clear()
        {
            _values.Clear();
        }

        /// <summary>Counts this instance.</summary>
        /// <returns></returns>
        internal int Count()
        {
            return _values.Count;
        }

        /// <summary>Gets the aggregated telemetry.</summary>
        /// <returns></returns>
        internal GenericMetricTelemetry GetAggregatedTelemetry()
        {
            GenericMetricTelemetry telemetry = new GenericMetricTelemetry();
            telemetry.Name = _traceMetricName;
            // The timestamp is the moment of aggregation, not the time of any sample.
            telemetry.Timestamp = System.DateTimeOffset.Now;
            foreach (var kvp in _traceMetricParameters.Dimensions)
            {
                telemetry.Properties.Add(kvp.Key, kvp.Value);
            }

            string sessionId = "";
            // The session id travels as an ordinary dimension so that it becomes part of the key.
            // Here it is moved into the telemetry's SessionId field and removed from the custom
            // properties.
            if (telemetry.Properties.TryGetValue(MetricsAggregatorHelper.InternalKeySessionId, out sessionId))
            {
                telemetry.SessionId = sessionId;
                telemetry.Properties.Remove(MetricsAggregatorHelper.InternalKeySessionId);
            }

            Calculate(telemetry);
            return telemetry;
        }

        /// <summary>Calculates the specified telemetry.</summary>
        /// <param name="telemetry">The telemetry.</param>
        private void Calculate(GenericMetricTelemetry telemetry)
        {
            // Min starts at double.MaxValue and max at double.MinValue so the first sample
            // replaces both. If the list has been cleared, those starting values and a sum of 0
            // are reported unchanged.
            double sum = 0;
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (double value in _values)
            {
                sum += value;
                if (value > max)
                {
                    max = value;
                }

                if (value < min)
                {
                    min = value;
                }
            }

            telemetry.Min = min;
            telemetry.Max = max;
            telemetry.Sum = sum;
            telemetry.StandardDeviation = GetStandardDeviation(_values);
            telemetry.Count = Count();
        }

        /// <summary>
        /// Returns the population standard deviation, dividing by the count rather than count minus
        /// one. For samples 1 and 3 the average is 2, the squared differences sum to 2, 2/2 is 1,
        /// and the result is 1. An empty list yields -1.
        /// </summary>
        public static double GetStandardDeviation(List<double> values)
        {

            double average = values.Count > 0 ? values.Average() : 0;

            double sumOfSquaresOfDifferences = values.Sum(v => (v - average) * (v - average));
            int numberOfvalues = values.Count;
            return numberOfvalues > 0 ? Math.Sqrt(sumOfSquaresOfDifferences / numberOfvalues) : -1;
        }
    }

    /// <summary>
    /// Track is virtual, so a subclass passed to MetricsAggregatorHelper.Start can receive the
    /// aggregated metrics instead of Trace.
    /// </summary>
    internal class OutputMetricAdapter
    {
        internal virtual void Track(GenericMetricTelemetry aggregatedMetric)
        {
            Trace.Track(aggregatedMetric);
        }
    }

    internal static class MetricsAggregatorHelper
    {
        /// <summary>
        /// The two dictionaries alternate roles: TrackMetric fills the front buffer while
        /// SendMetrics drains the one swapped to the back.
        /// </summary>
        private static ConcurrentDictionary<string, MetricsAggregator> _metricAggregatorsFrontBuffer = new ConcurrentDictionary<string, MetricsAggregator>();
        private static ConcurrentDictionary<string, MetricsAggregator> _metricAggregatorsBackBuffer = new ConcurrentDictionary<string, MetricsAggregator>();
        internal static OutputMetricAdapter _outPort = new OutputMetricAdapter();
        private static bool _aggregationStarted = false;
        internal const string InternalKeySessionId = "InternalSessionId";

        /// <summary>Starts the specified seconds between send.</summary>
        /// <param name="secondesBetweenSend">The seconds between send.</param>
        /// <param name="outPort">The out port.</param>
        internal static void Start(int secondesBetweenSend, OutputMetricAdapter outPort = null)
        {
            // Only the first call has any effect, and its outPort, if not null, replaces the
            // default adapter. With 300 seconds, the first send waits five minutes, after which
            // PeriodicTask repeats it with the same period.
            if (!_aggregationStarted)
            {
                if (outPort != null)
                {
                    _outPort = outPort;
                }

                System.Threading.Tasks.Task.Delay(new TimeSpan(0, 0, secondesBetweenSend)).ContinueWith(_ => Threading.PeriodicTask.Run(() => SendMetrics(), new TimeSpan(0, 0, secondesBetweenSend)));
                _aggregationStarted = true;
            }
        }

        /// <summary>
        /// Interlocked.Exchange puts the current back buffer, left empty by the previous send, in
        /// front and returns the old front. New samples therefore go to a fresh dictionary while
        /// the collected ones are sent.
        /// </summary>
        private static void SendMetrics()
        {
            // permuter les files
            _metricAggregatorsBackBuffer = System.Threading.Interlocked.Exchange(ref _metricAggregatorsFrontBuffer, _metricAggregatorsBackBuffer);

            // envoyer les données du back buffer
            foreach (KeyValuePair<string, MetricsAggregator> kvp in _metricAggregatorsBackBuffer)
            {
                _outPort.Track(kvp.Value.GetAggregatedTelemetry());
            }

            // Clearing makes this dictionary empty before it becomes the front buffer at the next
            // swap.
            _metricAggregatorsBackBuffer.Clear();
        }

        /// <summary>Tracks the metric.</summary>
        /// <param name="traceMetricName">Name of the trace metric.</param>
        /// <param name="totalSeconds">The total seconds.</param>
        /// <param name="traceParameters">The trace parameters.</param>
        /// <exception cref="System.NotImplementedException"></exception>
        internal static void TrackMetric(string traceMetricName, double totalSeconds, TraceMetricParameters traceParameters)
        {
            // At Notification level every value is traced immediately and nothing is buffered.
            if (AppInsightsTraceListener.CurrentTraceLevel == AppInsightsNotificationTraceLevel.Notification)//notification => means instantaneous
            {
                Trace.TrackMetric(traceMetricName, totalSeconds, traceParameters);
                return;
            }

            // Only Dimensions go into the aggregation key, so parameters that carry Properties are
            // not aggregated and throw instead.
            if (traceParameters.Properties.Count > 0)
            {
                throw new NotImplementedException(); 
            }

            string key = MetricsAggregator.GetKey(traceMetricName, traceParameters);
            MetricsAggregator aggregator;
            // A known key appends the value to its aggregator. An unknown key creates an
            // aggregator seeded with this value.
            if (_metricAggregatorsFrontBuffer.TryGetValue(key, out aggregator))
            {
                //MetricsAggregator existent
                aggregator.Add(totalSeconds);
                return;
            }
            else
            {
                //MetricsAggregator inexistent
                _metricAggregatorsFrontBuffer.TryAdd(key, new MetricsAggregator(traceMetricName, totalSeconds, traceParameters));
            }
        }

        /// <summary>Counts this instance.</summary>
        /// <returns></returns>
        internal static int Count()
        {
            // Counts distinct keys in the front buffer, not individual samples.
            return _metricAggregatorsFrontBuffer.Count;
        }

        /// <summary>Clears this instance.</summary>
        internal static void Clear()
        {
            _metricAggregatorsFrontBuffer.Clear();
        }

        /// <summary>Flushes this instance.</summary>
        internal static void Flush()
        {
            // Runs a send synchronously on the caller's thread, independent of the periodic
            // schedule.
            SendMetrics();
        }
    }
}
