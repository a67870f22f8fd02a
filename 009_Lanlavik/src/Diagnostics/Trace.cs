using System;
using System.Globalization;
using Lanlavik.Diagnostics.Tracing;
using Dia = System.Diagnostics;

namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// The application trace. Lines at or under CurrentTraceLevel go to the System.Diagnostics trace listeners
    /// (plain-text file, Application Insights listener...); events, metrics and exceptions are tracked through
    /// Application Insights when it is enabled, else written as trace lines.
    /// </summary>
    public static class Trace
    {
        /// <summary>
        /// Info until InitializeTraceLevel or the setter changes it.
        /// </summary>
        private static TraceLevel _currentTraceLevel = TraceLevel.Info;

        public static TraceLevel CurrentTraceLevel
        {
            get { return _currentTraceLevel; }
            set { _currentTraceLevel = value; }
        }

        /// <summary>
        /// Gives the application informations written with a traced exception.
        /// </summary>
        public static Func<TraceContext> GetCurrentTraceContextFunction { get; set; }

        public static void InitializeTraceLevel(TraceLevelContext context)
        {
            Requires.NotNull(context, nameof(context));
            CurrentTraceLevel = context.TraceLevel;
        }

        public static bool IsEnabled(TraceLevel traceLevel)
        {
            // Off is never written; any other level is written when its value does not exceed the
            // current level.
            return traceLevel != TraceLevel.Off && traceLevel <= _currentTraceLevel;
        }

        public static void WriteLine(string message)
        {
            WriteLine(message, TraceLevel.Info);
        }

        public static void WriteLine(string message, TraceLevel traceLevel)
        {
            if (IsEnabled(traceLevel))
            {
                Dia.Trace.WriteLine(PlainTextTraceListenerHelper.FormatLine(message, traceLevel), traceLevel.ToString());
            }
        }

        /// <summary>
        /// Write still ends the line: it behaves the same as WriteLine.
        /// </summary>
        public static void Write(string message)
        {
            WriteLine(message, TraceLevel.Info);
        }

        public static void Write(string message, TraceLevel traceLevel)
        {
            WriteLine(message, traceLevel);
        }

        public static void Write(Exception exception)
        {
            Write(exception, null, TraceLevel.Error, ExceptionUserImpact.Unknown);
        }

        public static void Write(Exception exception, string message)
        {
            Write(exception, message, TraceLevel.Error, ExceptionUserImpact.Unknown);
        }

        public static void Write(Exception exception, TraceLevel traceLevel)
        {
            Write(exception, null, traceLevel, ExceptionUserImpact.Unknown);
        }

        public static void Write(Exception exception, string message, TraceLevel traceLevel)
        {
            Write(exception, message, traceLevel, ExceptionUserImpact.Unknown);
        }

        public static void Write(Exception exception, TraceLevel traceLevel, ExceptionUserImpact userImpact)
        {
            Write(exception, null, traceLevel, userImpact);
        }

        /// <summary>
        /// Writes the exception with the current application informations, and tracks it.
        /// </summary>
        public static void Write(Exception exception, string message, TraceLevel traceLevel, ExceptionUserImpact userImpact)
        {
            // When the level is disabled, nothing is formatted, fetched or tracked, Application
            // Insights included.
            if (!IsEnabled(traceLevel))
            {
                return;
            }

            var parameters = new TraceExceptionParameters(null, null, traceLevel) { UserImpact = userImpact };
            if (!string.IsNullOrEmpty(message))
            {
                parameters.Properties.Add("Message", message);
            }

            // An Unknown impact adds no property.
            if (userImpact != ExceptionUserImpact.Unknown)
            {
                parameters.Properties.Add("UserImpact", userImpact.ToString());
            }

            // A failing context provider yields null here, so the exception is still written
            // without it.
            TraceContext context = GetCurrentTraceContext();
            WriteLine(PlainTextTraceListenerHelper.FormatException(exception, parameters, context), traceLevel);
            // The line is written whether or not Application Insights takes the exception, unlike
            // TrackException.
            AppInsightsTraceListener.TrackException(exception, parameters);
        }

        public static void Write(TraceContext context, Exception exception, Guid uniqueCode)
        {
            Write(context, exception, uniqueCode, null);
        }

        /// <summary>
        /// Writes an exception given to a client under a unique code, with the given application informations.
        /// </summary>
        public static void Write(TraceContext context, Exception exception, Guid uniqueCode, string message)
        {
            // No level check of its own: the line still passes WriteLine's check at Error, but
            // tracking is attempted either way.
            var parameters = new TraceExceptionParameters(null, null, TraceLevel.Error);
            parameters.Properties.Add("UniqueCode", uniqueCode.ToString());
            if (!string.IsNullOrEmpty(message))
            {
                parameters.Properties.Add("Message", message);
            }

            WriteLine(PlainTextTraceListenerHelper.FormatException(exception, parameters, context), TraceLevel.Error);
            AppInsightsTraceListener.TrackException(exception, parameters);
        }

        public static void TrackException(Exception exception)
        {
            TrackException(exception, new TraceExceptionParameters());
        }

        public static void TrackException(Exception exception, TraceExceptionParameters parameters)
        {
            Requires.NotNull(exception, nameof(exception));
            // The plain line is only a fallback, written when Application Insights did not take
            // the exception; null parameters fall back to Error.
            if (!AppInsightsTraceListener.TrackException(exception, parameters))
            {
                WriteLine(PlainTextTraceListenerHelper.FormatException(exception, parameters, null), parameters?.TraceLevel ?? TraceLevel.Error);
            }
        }

        public static void TrackEvent(string eventName, TraceEventParameters parameters)
        {
            Requires.NotNullOrEmpty(eventName, nameof(eventName));
            if (!AppInsightsTraceListener.TrackEvent(eventName, parameters))
            {
                // Fallback lines are at Verbose, so they show only when CurrentTraceLevel lets
                // Verbose through.
                WriteLine("Event " + eventName + Describe(parameters), TraceLevel.Verbose);
            }
        }

        public static void TrackMetric(string metricName, double value)
        {
            TrackMetric(metricName, value, null);
        }

        public static void TrackMetric(string metricName, double value, TraceMetricParameters parameters)
        {
            Requires.NotNullOrEmpty(metricName, nameof(metricName));
            if (!AppInsightsTraceListener.TrackMetric(metricName, value, parameters))
            {
                // Namespace "App", metric "Load", value 2.5 and property k=v give "Metric App/Load
                // = 2.5 k=v;".
                WriteLine(string.Format(CultureInfo.InvariantCulture, "Metric {0}{1} = {2}", parameters?.Namespace != null ? parameters.Namespace + "/" : string.Empty, metricName, value) + Describe(parameters), TraceLevel.Verbose);
            }
        }

        public static void Track(GenericMetricTelemetry metric)
        {
            Requires.NotNull(metric, nameof(metric));
            if (!AppInsightsTraceListener.Track(metric))
            {
                WriteLine(string.Format(CultureInfo.InvariantCulture, "Metric {0} : count={1} sum={2} min={3} max={4}", metric.Name, metric.Count, metric.Sum, metric.Min, metric.Max), TraceLevel.Verbose);
            }
        }

        private static TraceContext GetCurrentTraceContext()
        {
            try
            {
                // No provider set gives a null context.
                return GetCurrentTraceContextFunction?.Invoke();
            }
            catch (Exception)
            {
                // The informations of the context are a help: the exception is still written without them.
                return null;
            }
        }

        private static string Describe(TraceParametersBase parameters)
        {
            if (parameters == null || parameters.Properties.Count == 0)
            {
                return string.Empty;
            }

            var text = new System.Text.StringBuilder();
            foreach (var property in parameters.Properties)
            {
                // Properties a=1 and b=2 give " a=1; b=2;", appended straight after the line text.
                text.Append(' ').Append(property.Key).Append('=').Append(property.Value).Append(';');
            }

            return text.ToString();
        }
    }
}
