/*
 * Registers plain-text and Serilog file listeners in the System.Diagnostics trace listener
 * collection. Before adding one, it removes and disposes any listener of the same type already
 * bound to the same file name.
 */
using System.Linq;
using Dia = System.Diagnostics;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// Registers the file listeners of the application trace; a listener already registered for the same file is
    /// replaced.
    /// </summary>
    public static class TraceListenersInitializeHelper
    {
        public static void InitializePlainTextListerner(string fileName)
        {
            // Defaults: no header, no application informations, no rolling, and a 10 MB limit.
            InitializePlainTextListerner(fileName, null, false, false, 10);
        }

        public static void InitializePlainTextListerner(string fileName, string header, bool enableApplicationInformations, bool enableRollingLog, int maxLogFileSize)
        {
            Replace<PlainTextTraceListener>(l => l.FileName == fileName, new PlainTextTraceListener(fileName, header, enableApplicationInformations, enableRollingLog, maxLogFileSize));
        }

        public static void InitializeSerilogtraceListerner(string fileName)
        {
            Replace<SerilogTraceListener>(l => l.FileName == fileName, new SerilogTraceListener(fileName));
        }

        private static void Replace<TListener>(System.Func<TListener, bool> sameFile, Dia.TraceListener listener)
            where TListener : Dia.TraceListener
        {
            // Locking the shared collection keeps concurrent calls here from interleaving removal
            // and addition.
            lock (Dia.Trace.Listeners)
            {
                // ToList snapshots the matches, so removing them does not change the collection
                // being enumerated. Names compare as exact strings, so "log.txt" and ".\log.txt"
                // count as different files.
                foreach (TListener old in Dia.Trace.Listeners.OfType<TListener>().Where(sameFile).ToList())
                {
                    Dia.Trace.Listeners.Remove(old);
                    old.Dispose();
                }

                Dia.Trace.Listeners.Add(listener);
            }
        }
    }
}
