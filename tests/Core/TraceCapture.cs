/*
 * Captures what is written to the process-wide trace: it adds itself to Trace.Listeners on
 * construction and removes itself on disposal. Each write becomes a (category, message) pair, read
 * through a locked snapshot.
 */
using System;
using System.Collections.Generic;
using Dia = System.Diagnostics;

namespace Backend.Tests.Core
{
    /// <summary>
    /// Collects what is written to the System.Diagnostics trace while it is alive.
    /// </summary>
    internal sealed class TraceCapture : Dia.TraceListener
    {
        /// <summary>
        /// The key is the category, null for writes without one; the value is the message.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _lines = new List<KeyValuePair<string, string>>();

        public TraceCapture()
        {
            Dia.Trace.Listeners.Add(this);
        }

        public IList<KeyValuePair<string, string>> Lines
        {
            get
            {
                lock (_lines)
                {
                    // A copy is returned so that callers can enumerate it while other threads keep
                    // writing.
                    return _lines.ToArray();
                }
            }
        }

        /// <summary>
        /// Each partial Write is stored as its own entry.
        /// </summary>
        public override void Write(string message) => WriteLine(message, null);

        public override void WriteLine(string message) => WriteLine(message, null);

        public override void WriteLine(string message, string category)
        {
            lock (_lines)
            {
                _lines.Add(new KeyValuePair<string, string>(category, message));
            }
        }

        protected override void Dispose(bool disposing)
        {
            Dia.Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }
    }
}
