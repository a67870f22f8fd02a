using System.Collections.Generic;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// Parameters of Trace.TrackMetric: the namespace put before the metric name and the dimensions the metric is
    /// split by.
    /// </summary>
    public class TraceMetricParameters : TraceParametersBase
    {
        public string Namespace { get; set; }

        public IDictionary<string, string> Dimensions { get; set; } = new Dictionary<string, string>();
    }
}
