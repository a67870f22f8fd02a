/*
 * Connects Microsoft.Extensions.Logging to the Trace calls of this library. TraceLogger sends an
 * exception to Trace.TrackException, and otherwise sends the formatted message to Trace.WriteLine
 * with a level mapped from LogLevel. TraceLoggerProvider hands out one cached logger per category
 * name.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using Coll = System.Collections.Generic;

using Microsoft.Extensions.Logging;

namespace Lanlavik.Diagnostics.TraceLogger
{
    /// <summary>
    /// Logger permettant la trace de messages applicatifs
    /// </summary>
    public class TraceLogger : ILogger
    {
        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not supported. A using block on the null result is still valid, since C#
            // using accepts null.
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Every level except None counts as enabled, so filtering is left to the logging
            // framework's configuration.
            return logLevel != LogLevel.None;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            string message = string.Empty;

            // Without a formatter nothing is written. When an exception is present, only the
            // exception is tracked: the message is neither formatted nor written.
            if (formatter != null)
            {
                if (exception != null)
                {
                    Trace.TrackException(exception);
                }
                else
                {
                    message += formatter(state, null);
                    TraceLevel traceLevel;

                    // Trace, Debug, Information, None and unknown levels all map to Verbose.
                    // Critical shares Error with Error.
                    switch(logLevel)
                    {
                        case LogLevel.Trace:
                            traceLevel = TraceLevel.Verbose;
                            break;
                        case LogLevel.Debug:
                            traceLevel = TraceLevel.Verbose;
                            break;
                        case LogLevel.Information:
                            traceLevel = TraceLevel.Verbose;
                            break;
                        case LogLevel.Warning:
                            traceLevel = TraceLevel.Warning;
                            break;
                        case LogLevel.Error:
                            traceLevel = TraceLevel.Error;
                            break;
                        case LogLevel.Critical:
                            traceLevel = TraceLevel.Error;
                            break;
                        case LogLevel.None:
                            traceLevel = TraceLevel.Verbose;
                            break;
                        default:
                            traceLevel = TraceLevel.Verbose;
                            break;
                    }

                    Trace.WriteLine(message, traceLevel);
                }
            }
        }
    }


    public sealed class TraceLoggerProvider : ILoggerProvider
    {
        public ILogger CreateLogger(string categoryName)
        {
            // GetOrAdd with a value argument builds a new TraceLogger on every call, but only the
            // first one built for a name is stored and returned afterwards. TraceLogger has no
            // fields, so either instance behaves the same.
            var logger = Loggers.GetOrAdd(categoryName, new TraceLogger());
            return logger;
        }

        private ConcurrentDictionary<string, TraceLogger> Loggers { get; } = new ConcurrentDictionary<string, TraceLogger>();

        public void Dispose()
        {
            // Clearing only forgets the cached instances. Loggers already handed out keep working,
            // and a later CreateLogger stores new ones.
            Loggers.Clear();
        }
    }

}
