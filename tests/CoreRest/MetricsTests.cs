/*
 * Routes Application Insights telemetry into an in-memory channel and checks what the metric
 * helpers and the persistent diagnostic sender put there. The constructor saves the listener's
 * channel, installs a fresh MemoryChannel and switches tracing on, and Dispose switches it off and
 * restores the saved channel. Each test therefore starts with an empty item list. Timed metrics
 * are sent when tracked, while window metrics wait for the aggregator to be flushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Diagnostics;
using Lanlavik.Diagnostics.PersistentDiagnosticInformations;
using Lanlavik.Diagnostics.Tracing;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Xunit;

namespace Backend.Tests.CoreRest
{
    /// <summary>The telemetry channel that Application Insights hands its items to, kept in memory.</summary>
    internal sealed class MemoryChannel : ITelemetryChannel
    {
        public List<ITelemetry> Items { get; } = new List<ITelemetry>();
        public bool? DeveloperMode { get; set; }
        public string EndpointAddress { get; set; }
        /// <summary>
        /// The lock keeps concurrent Send calls from corrupting the list; the tests read Items
        /// afterwards without it.
        /// </summary>
        public void Send(ITelemetry item) { lock (Items) { Items.Add(item); } }
        public void Flush() { }
        public void Dispose() { }
    }

    /// <summary>
    /// Tests in the AppInsights collection never run in parallel with each other, which the static
    /// listener settings changed here require.
    /// </summary>
    [Collection("AppInsights")]
    public class MetricsTests : IDisposable
    {
        private readonly MemoryChannel _channel = new MemoryChannel();
        private readonly ITelemetryChannel _previousChannel;

        public MetricsTests()
        {
            _previousChannel = AppInsightsTraceListener.Configuration.TelemetryChannel;
            AppInsightsTraceListener.Configuration.TelemetryChannel = _channel;
            // Every setting is static on AppInsightsTraceListener, so each test overwrites
            // whatever the previous one left.
            AppInsightsTraceListener.AppInsightsInstrumentationKey = Guid.NewGuid().ToString();
            AppInsightsTraceListener.IsAppInsightsTraceLogEnabled = true;
            AppInsightsTraceListener.CurrentTraceLevel = AppInsightsNotificationTraceLevel.Caller;
        }

        public void Dispose()
        {
            AppInsightsTraceListener.IsAppInsightsTraceLogEnabled = false;
            AppInsightsTraceListener.Configuration.TelemetryChannel = _previousChannel;
        }

        [Fact]
        public void TimedMetricAndPersistentInformationsReachTheTelemetryChannel()
        {
            MetricsHelper.Start("Backup", "Generate");
            MetricsHelper.Stop("Backup", "Generate");
            MetricsHelper.TrackMetric("Backup", "Generate");
            PersistentDiagnosticInformationsHelper.Send(new Dictionary<string, string> { { "Machine", "m1" }, { "Sql", "15.0" } });

            // The category and name given to Start, Stop and TrackMetric come back joined by a dot
            // as the metric name.
            MetricTelemetry metric = _channel.Items.OfType<MetricTelemetry>().Single(m => m.Name == "Backup.Generate");
            Assert.True(metric.Sum >= 0);
            EventTelemetry diagnostic = _channel.Items.OfType<EventTelemetry>().Single(e => e.Name == AppInsightsTraceListener.PersistentDiagnosticInformations);
            Assert.Equal("m1", diagnostic.Properties["Machine"]);
            Assert.Equal("15.0", diagnostic.Properties["Sql"]);
        }

        [Fact]
        public void WindowMetricsAreAggregatedUntilSentAndAStopWithoutStartSendsNothing()
        {
            AppInsightsTraceListener.AppInsightsSessionId = "session-7";
            for (int i = 0; i < 2; i++)
            {
                MetricsHelper.Start(typeof(MetricsTests), "Open");
                MetricsHelper.TrackMetric(typeof(MetricsTests), "Open", "Main");
            }
            // TrackMetric for a name that was never started must send nothing, so after the flush
            // only the Open metric exists.
            MetricsHelper.TrackMetric(typeof(MetricsTests), "Never", "Main");
            Assert.Empty(_channel.Items.OfType<MetricTelemetry>().Where(m => m.Name.StartsWith("Tools.")));

            // Until this flush the two Open measures stay aggregated, so nothing named Tools.
            // reaches the channel. Afterwards they arrive as one metric with Count 2, the window
            // as a property and the session id in the context.
            MetricsAggregatorHelper.Flush();

            MetricTelemetry metric = Assert.Single(_channel.Items.OfType<MetricTelemetry>().Where(m => m.Name.StartsWith("Tools.")));
            Assert.Equal("Tools.Open", metric.Name);
            Assert.Equal(2, metric.Count);
            Assert.Equal("Main", metric.Properties["Window"]);
            Assert.Equal("session-7", metric.Context.Session.Id);
            Assert.False(metric.Properties.ContainsKey("InternalSessionId"));
        }
    }
}
