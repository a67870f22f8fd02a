using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// Sends the application trace to Application Insights: a trace listener for the lines, and the tracking of
    /// events, metrics, exceptions and operations. Nothing is sent unless IsAppInsightsTraceLogEnabled is set, an
    /// instrumentation key is known and CurrentTraceLevel is not Disable.
    /// </summary>
    public class AppInsightsTraceListener : LevelTraceListenerBase
    {
        /// <summary>
        /// Name of the event that carries the persistent diagnostic informations.
        /// </summary>
        public const string PersistentDiagnosticInformations = "PersistentDiagnosticInformations";

        /// <summary>
        /// Name of the CallContext slot holding the Application Insights configuration of the current call.
        /// </summary>
        public const string CurrentAppInsightsConfiguration = "Lanlavik.AppInsightsConfiguration";

        /// <summary>
        /// One lock guards the configuration, the client, its key, the processor flag and the
        /// registered instance.
        /// </summary>
        private static readonly object _lock = new object();
        private static TelemetryConfiguration _configuration;
        private static TelemetryClient _client;
        private static string _clientKey;
        private static bool _processorsBuilt;

        public static string AppInsightsInstrumentationKey { get; set; }

        public static string AppInsightsSessionId { get; set; }

        public static AppInsightsNotificationTraceLevel CurrentTraceLevel { get; set; } = AppInsightsNotificationTraceLevel.Caller;

        public static bool IsAppInsightsTraceLogEnabled { get; set; }

        public static bool UseAsyncLocalConfiguration { get; set; }

        /// <summary>
        /// Metrics are aggregated before sending unless every notification is sent as it comes.
        /// </summary>
        public static bool NeedToAggregate
        {
            get { return CurrentTraceLevel != AppInsightsNotificationTraceLevel.Notification; }
        }

        /// <summary>
        /// The listener registered by Initialize.
        /// </summary>
        public static AppInsightsTraceListener CurrentTraceInstance { get; private set; }

        /// <summary>
        /// The channel the telemetry goes through (by default the SDK's in-memory channel to the cloud).
        /// </summary>
        public static TelemetryConfiguration Configuration
        {
            get
            {
                lock (_lock)
                {
                    if (_configuration == null)
                    {
                        // Created once and shared: every client built later goes through this same
                        // configuration and processor chain.
                        _configuration = new TelemetryConfiguration();
                    }

                    return _configuration;
                }
            }
        }

        public AppInsightsTraceListener()
            : base("AppInsights")
        {
        }

        public string ApplicationName { get; private set; }

        public string ApplicationVersion { get; private set; }

        public int DomainId { get; private set; }

        public string StorageDirectory { get; private set; }

        public bool IsTest { get; private set; }

        /// <summary>
        /// Registers the listener of this application among the trace listeners (once).
        /// </summary>
        public static void Initialize(string applicationName, string applicationVersion, int domainId, string storageDirectory, bool isTest)
        {
            lock (_lock)
            {
                // Re-initializing replaces the registered listener, so the trace listeners never
                // hold two of them.
                if (CurrentTraceInstance != null)
                {
                    System.Diagnostics.Trace.Listeners.Remove(CurrentTraceInstance);
                }

                CurrentTraceInstance = new AppInsightsTraceListener
                {
                    ApplicationName = applicationName,
                    ApplicationVersion = applicationVersion,
                    DomainId = domainId,
                    StorageDirectory = storageDirectory,
                    IsTest = isTest,
                };
                System.Diagnostics.Trace.Listeners.Add(CurrentTraceInstance);
                // The chain is built once per process; a later Initialize with another isTest
                // keeps the first processor.
                if (!_processorsBuilt)
                {
                    // In a test environment the telemetry goes under the internal key.
                    Configuration.TelemetryProcessorChainBuilder.Use(next => new InternalKeyTelemetryProcessor(next, isTest)).Build();
                    _processorsBuilt = true;
                }
            }
        }

        private static TelemetryClient GetClient(AppInsightsNotificationTraceLevel minimum)
        {
            // The key is read once so the value checked is the value the client is built with.
            string key = AppInsightsInstrumentationKey;
            // Levels compare by value: a call is served only when the current level is at or above
            // its minimum.
            if (!IsAppInsightsTraceLogEnabled || string.IsNullOrEmpty(key) || CurrentTraceLevel == AppInsightsNotificationTraceLevel.Disable || CurrentTraceLevel < minimum)
            {
                return null;
            }

            lock (_lock)
            {
                // A changed key rebuilds the client; the shared configuration takes the new key.
                if (_client == null || _clientKey != key)
                {
                    Configuration.InstrumentationKey = key;
                    _client = new TelemetryClient(Configuration);
                    _clientKey = key;
                }

                return _client;
            }
        }

        private static void Stamp(ITelemetry telemetry, IDictionary<string, string> properties)
        {
            // Read once so a concurrent Initialize cannot swap the instance between the check and
            // its use.
            var instance = CurrentTraceInstance;
            if (!string.IsNullOrEmpty(AppInsightsSessionId))
            {
                telemetry.Context.Session.Id = AppInsightsSessionId;
            }

            if (instance != null)
            {
                telemetry.Context.Component.Version = instance.ApplicationVersion;
                telemetry.Context.Cloud.RoleName = instance.ApplicationName;
            }

            // Only telemetry that supports properties gets them; a key already present is
            // overwritten.
            var target = (telemetry as ISupportProperties)?.Properties;
            if (target != null && properties != null)
            {
                foreach (var property in properties)
                {
                    target[property.Key] = property.Value;
                }
            }
        }

        internal static bool TrackEvent(string eventName, TraceEventParameters parameters)
        {
            var client = GetClient(AppInsightsNotificationTraceLevel.Informational);
            if (client == null)
            {
                return false;
            }

            var telemetry = new EventTelemetry(eventName);
            Stamp(telemetry, parameters?.Properties);
            client.TrackEvent(telemetry);
            return true;
        }

        internal static bool TrackMetric(string metricName, double value, TraceMetricParameters parameters)
        {
            var client = GetClient(AppInsightsNotificationTraceLevel.Informational);
            if (client == null)
            {
                return false;
            }

            var telemetry = new MetricTelemetry(metricName, value);
            if (parameters != null)
            {
                telemetry.MetricNamespace = parameters.Namespace;
                Stamp(telemetry, parameters.Dimensions);
            }

            // Properties are stamped after the dimensions, so on a shared key the property value
            // wins.
            Stamp(telemetry, parameters?.Properties);
            client.TrackMetric(telemetry);
            return true;
        }

        internal static bool Track(GenericMetricTelemetry metric)
        {
            var client = GetClient(AppInsightsNotificationTraceLevel.Informational);
            if (client == null)
            {
                return false;
            }

            var telemetry = new MetricTelemetry
            {
                Name = metric.Name,
                Count = metric.Count,
                Sum = metric.Sum,
                Min = metric.Min,
                Max = metric.Max,
                StandardDeviation = metric.StandardDeviation,
                Timestamp = metric.Timestamp,
            };
            Stamp(telemetry, metric.Properties);
            // The metric's own session id overrides the global one set by Stamp.
            if (!string.IsNullOrEmpty(metric.SessionId))
            {
                telemetry.Context.Session.Id = metric.SessionId;
            }

            client.TrackMetric(telemetry);
            return true;
        }

        internal static bool TrackException(Exception exception, TraceExceptionParameters parameters)
        {
            var client = GetClient(AppInsightsNotificationTraceLevel.Error);
            if (client == null)
            {
                return false;
            }

            var telemetry = new ExceptionTelemetry(exception);
            Stamp(telemetry, parameters?.Properties);
            client.TrackException(telemetry);
            return true;
        }

        /// <summary>
        /// Starts a dependency operation; the returned holder is given back to StopOperation.
        /// </summary>
        public object StartOperation(string operationName, string traceId, string target, string type, string data)
        {
            var client = GetClient(AppInsightsNotificationTraceLevel.Informational);
            if (client == null)
            {
                // A null holder is returned when tracking is off; StopOperation ignores it.
                return null;
            }

            var telemetry = new DependencyTelemetry { Name = operationName, Target = target, Type = type, Data = data };
            telemetry.Context.Operation.Id = traceId;
            Stamp(telemetry, null);
            return client.StartOperation(telemetry);
        }

        public void StopOperation(object operationHolder, bool success, string resultCode)
        {
            var holder = operationHolder as IOperationHolder<DependencyTelemetry>;
            if (holder == null)
            {
                return;
            }

            holder.Telemetry.Success = success;
            holder.Telemetry.ResultCode = resultCode;
            // Stops through the current client; nothing happens if no client was ever created.
            _client?.StopOperation(holder);
        }

        /// <summary>
        /// Only errors are sent at the Error notification level.
        /// </summary>
        protected override void WriteLine(string message, TraceLevel level)
        {
            // Error and Critical lines need only the Error level; other lines need Informational.
            var client = GetClient(level <= TraceLevel.Error ? AppInsightsNotificationTraceLevel.Error : AppInsightsNotificationTraceLevel.Informational);
            if (client == null)
            {
                return;
            }

            // Critical and Error map to Error, Warning to Warning, every other level to
            // Information.
            var telemetry = new TraceTelemetry(message, level <= TraceLevel.Error ? SeverityLevel.Error : level == TraceLevel.Warning ? SeverityLevel.Warning : SeverityLevel.Information);
            Stamp(telemetry, null);
            client.TrackTrace(telemetry);
        }
    }
}
