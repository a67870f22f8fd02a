using System;
using System.Collections.Generic;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// A metric aggregated over a period (count, sum, min, max, standard deviation), handed to Trace.Track.
    /// </summary>
    public class GenericMetricTelemetry
    {
        private readonly IDictionary<string, string> _properties = new Dictionary<string, string>();

        public string Name { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public string SessionId { get; set; }

        public IDictionary<string, string> Properties
        {
            get { return _properties; }
        }

        public int Count { get; set; }

        public double Sum { get; set; }

        public double? Min { get; set; }

        public double? Max { get; set; }

        public double? StandardDeviation { get; set; }
    }
}
