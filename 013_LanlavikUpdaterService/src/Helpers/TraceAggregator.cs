/*
 * Collects trace lines for the current thread into one buffer and writes them as a single trace
 * entry when the last operation sharing it ends. InitializeTraceContext either starts a context or
 * joins the existing one, counting nested operations. Each such call must be paired with one
 * Dispose. The final Dispose appends the elapsed time, flushes the buffer and clears Current.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Lanlavik.Diagnostics;
using Trace = Lanlavik.Diagnostics.Trace;
using TraceLevel = Lanlavik.Diagnostics.TraceLevel;

namespace Lanlavik.UpdaterService.Helpers
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class TraceAggregator : IDisposable
    {
        /// <summary>
        /// ThreadStatic gives each thread its own context, so operations on different threads never
        /// share a buffer.
        /// </summary>
        [ThreadStatic]
        private static TraceAggregator _current = null;
        public static TraceAggregator Current
        {
            get
            {
                if(_current != null)
                {
                    return _current;
                }

                // Reading Current without a context starts one whose message records the calling
                // stack; it too needs a Dispose to be flushed.
                _current = InitializeTraceContext("Démarrage non souhaité d'un contexte de trace : " + Environment.StackTrace + " ");
                return _current;
            }
            set
            {
                _current = value;
            }
        }

        private static readonly object _lock = new object();
        private StringBuilder _trace;
        private TraceLevel _traceLevel;
        /// <summary>
        /// Starts at 1 for the operation that created the context. For example, two
        /// InitializeTraceContext calls bring it to 2; the first Dispose takes it to 1 and writes
        /// nothing, and the second takes it to 0 and flushes.
        /// </summary>
        private int concurrentOperation = 1;
        private readonly Stopwatch _stopwatch;

        private TraceAggregator()
        {
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }

        public static TraceAggregator InitializeTraceContext(string startMessage, TraceLevel traceLevel = TraceLevel.Debug)
        {
            lock (_lock)
            {
                if(_current == null)
                {
                    _current = new TraceAggregator()
                               {
                                   _traceLevel = traceLevel,
                                   _trace = new StringBuilder(startMessage + Environment.NewLine + "Début de la trace" + Environment.NewLine),
                               };
                }
                else
                {
                    // A joining operation may lower the stored level, never raise it.
                    if(traceLevel < _current._traceLevel)
                    {
                        _current._traceLevel = traceLevel;
                    }

                    ++_current.concurrentOperation;
                    _current.WriteLine($"Début d'une autre opération : {startMessage} {Environment.NewLine}");
                }
                
            }

            return _current;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        public void WriteLine(string line)
        {
            if(_trace != null && line != null)
            {
                _trace.AppendLine($"{DateTime.Now.TimeOfDay} : {line}");
            }
            else
            {
                // A null line, or a context without a buffer, goes straight to the trace at Debug
                // level instead of the buffer.
                Trace.WriteLine(line, TraceLevel.Debug);
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        public void Dispose()
        {
            --concurrentOperation;
            if(concurrentOperation == 0)
            {
                _stopwatch.Stop();
                _trace.AppendLine($"Fin de trace (duration : {_stopwatch.Elapsed.TotalMilliseconds}ms)");
                Trace.WriteLine(_trace.ToString(), TraceLevel.Debug);
                Current = null;
            }
            
        }
    }
}
