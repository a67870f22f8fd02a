/*
 * Sends each leveled trace line to a Serilog logger that writes compact JSON to a file rolled
 * daily, keeping 31 files. Disposing the listener disposes the logger.
 */
using System;
using Serilog;
using Serilog.Core;
using Serilog.Formatting.Compact;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// Writes the trace lines as structured events (compact JSON, one file a day) through Serilog.
    /// </summary>
    public class SerilogTraceListener : LevelTraceListenerBase
    {
        public const string FileNameService = "LogService.json";
        public const string FileNameWeb = "LogWebApi.json";

        private readonly Logger _logger;

        public SerilogTraceListener(string fileName)
            : base("Serilog")
        {
            Requires.NotNullOrEmpty(fileName, nameof(fileName));
            FileName = fileName;
            // A Verbose minimum lets every mapped level through to the file.
            _logger = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .WriteTo.File(new CompactJsonFormatter(), fileName, rollingInterval: RollingInterval.Day, retainedFileCountLimit: 31)
                .CreateLogger();
        }

        public string FileName { get; private set; }

        protected override void WriteLine(string message, TraceLevel level)
        {
            switch (level)
            {
                // The message is passed as the value of a fixed "{Message}" template, so braces
                // inside it are not read as template holes.
                case TraceLevel.Critical: _logger.Fatal("{Message}", message); break;
                case TraceLevel.Error: _logger.Error("{Message}", message); break;
                case TraceLevel.Warning: _logger.Warning("{Message}", message); break;
                case TraceLevel.Info: _logger.Information("{Message}", message); break;
                // TraceLevel.Verbose maps to Debug. Only a level outside the listed ones falls to
                // Serilog's Verbose.
                case TraceLevel.Verbose: _logger.Debug("{Message}", message); break;
                default: _logger.Verbose("{Message}", message); break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the logger flushes and closes its file.
                _logger.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
