/*
 * These tests check four diagnostics pieces independently. Chronos nests a chrono started while
 * another runs under a dotted id and saves tab-separated rows. TraceHelper writes protocol lines
 * to the System.Diagnostics trace, TraceCapture collects them, and TraceItem parses one back. The
 * logger provider caches a logger per category and writes through the trace only at or above
 * Trace.CurrentTraceLevel. The exception qualifier treats an exception as critical unless every
 * exception in its inner chain is registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanlavik.Diagnostics;
using Lanlavik.Diagnostics.TraceLogger;
using Lanlavik.Exceptions;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Backend.Tests.Core
{
    /// <summary>
    /// Chrono/Chronos, the trace protocol of TraceHelper read back by TraceItem, the logger bridge, exception
    /// qualification.
    /// </summary>
    public class DiagnosticsTests
    {
        [Fact]
        public void ChronosNestsDotFreeIdsIntoAPathAndReportsThem()
        {
            var chronos = new Chronos { ApplicationName = "Tests" };
            chronos["Load"].Start();
            chronos["Parse"].Start();
            chronos["Parse"].Stop();
            chronos["Load"].Stop();

            // "Parse" was started while "Load" ran, so it is stored as "Load.Parse" with parent
            // "Load". One start/stop pair gives NBCall 1.
            Chrono nested = chronos["Load.Parse"];
            Assert.Equal(1, nested.NBCall);
            Assert.Equal("Load", nested.ParentId);

            string file = Path.GetTempFileName();
            try
            {
                chronos.SaveToFile(file);
                // Rows are split on CRLF only. Column 1 holds the application, column 5 the id and
                // column 6 the parent id.
                string[] rows = File.ReadAllText(file).Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.StartsWith("MachineName\tApplication", rows[0]);
                Assert.Contains(rows, row => row.Split('\t')[5] == "Load.Parse" && row.Split('\t')[6] == "Load" && row.Split('\t')[1] == "Tests");
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TraceLineWrittenByTraceHelperIsParsedBackByTraceItem()
        {
            var parameter = new TraceParameter
            {
                Mode = TraceAppendLineMode.Begin,
                CallName = "Click",
                CallType = CallType.Event,
                Argument = "42",
                Sender = new Uri("http://sender.test/"),
                SenderDescriptionSup = "Ok",
                Handled = "true",
            };
            using (var capture = new TraceCapture())
            {
                var helper = new TraceHelper("Diagnostics");
                helper.AppendLine(parameter);
                // Writing the same parameter twice must give identical text, so nothing per call
                // changes the line.
                helper.AppendLine(parameter);

                // The trace listeners are process-wide, so other writes may be captured too; the
                // category marker keeps only this helper's lines.
                string[] lines = capture.Lines.Select(l => l.Value).Where(l => l.Contains("category=Diagnostics;")).ToArray();
                Assert.Equal(2, lines.Length);
                Assert.Equal(lines[0], lines[1]);

                var item = new TraceItem(1, TimeSpan.Zero, lines[0], 0, null);
                Assert.True(item.IsMatchingProtocol);
                Assert.Equal("Diagnostics", item.Category);
                Assert.Equal(TraceAppendLineMode.Begin, item.LineMode);
                // The owner joins the sender's short type name and SenderDescriptionSup ("Uri" +
                // "Ok"). The event call type prefixes the name with "E:".
                Assert.Equal("Uri.Ok", item.Owner);
                Assert.Equal("E:Click", item.EventMethodName);
                Assert.Equal("42", item.Argument);
                Assert.Equal("http://sender.test/", item.Sender);
                Assert.Equal("true", item.Handled);

                // A sender nested in a generic class (a list's enumerator) has no arity mark in its own name.
                Assert.Equal("Enumerator<Int32>", helper.ToShortTypeName(new List<int>().GetEnumerator()));
            }
        }

        [Fact]
        public void LoggerBridgeWritesThroughTheTraceAtTheMappedLevel()
        {
            var provider = new TraceLoggerProvider();
            ILogger logger = provider.CreateLogger("Diagnostics");
            Assert.Same(logger, provider.CreateLogger("Diagnostics"));

            // The trace level is global, so it is restored in finally whatever the outcome.
            TraceLevel previous = Trace.CurrentTraceLevel;
            Trace.CurrentTraceLevel = TraceLevel.Info;
            try
            {
                using (var capture = new TraceCapture())
                {
                    logger.LogWarning("Diagnostics: disk almost full");
                    // At the Info threshold this information is dropped, leaving only the warning.
                    // Its capture key "Warning" is the category passed to WriteLine.
                    logger.LogInformation("Diagnostics: information dropped at Info level");

                    var lines = capture.Lines.Where(l => l.Value.Contains("Diagnostics: ")).ToList();
                    Assert.Single(lines);
                    Assert.Equal("Warning", lines[0].Key);
                    Assert.Contains("[Warning] Diagnostics: disk almost full", lines[0].Value);
                }
            }
            finally
            {
                Trace.CurrentTraceLevel = previous;
            }
        }

        private sealed class CancelledByUserException : Exception
        {
            public CancelledByUserException(Exception inner = null)
                : base("cancelled", inner)
            {
            }
        }

        [Fact]
        public void ExceptionIsCriticalWhenAnyExceptionOfItsChainIsNotRegistered()
        {
            ExceptionQualifier qualifier = ExceptionHelper.ExceptionQualifier;
            // The qualifier is shared through ExceptionHelper and the registration stays for the
            // process. A private type keeps it from affecting other tests.
            qualifier.RegisterNotCritical(typeof(CancelledByUserException));

            Assert.False(qualifier.IsCriticalException(new CancelledByUserException()));
            // The unregistered inner exception makes the whole chain critical. A null exception
            // counts as not critical.
            Assert.True(qualifier.IsCriticalException(new CancelledByUserException(new InvalidOperationException())));
            Assert.True(qualifier.IsCriticalException(new InvalidOperationException()));
            Assert.False(qualifier.IsCriticalException(null));
        }
    }
}
