using System;

namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// A trace listener that writes each line at its level: lines written by Trace carry their level as category,
    /// other lines count as Info.
    /// </summary>
    public abstract class LevelTraceListenerBase : System.Diagnostics.TraceListener
    {
        protected LevelTraceListenerBase(string name)
            : base(name)
        {
        }

        protected abstract void WriteLine(string message, TraceLevel level);

        public override void Write(string message)
        {
            WriteLine(message, TraceLevel.Info);
        }

        public override void WriteLine(string message)
        {
            WriteLine(message, TraceLevel.Info);
        }

        public override void WriteLine(string message, string category)
        {
            TraceLevel level;
            WriteLine(message, Enum.TryParse(category, out level) ? level : TraceLevel.Info);
        }
    }
}
