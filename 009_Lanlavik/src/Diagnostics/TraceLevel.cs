namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// Levels of the application trace, from the most to the least important: a line is written when its level is
    /// at most Trace.CurrentTraceLevel.
    /// </summary>
    public enum TraceLevel
    {
        Off = 0,
        Critical = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Verbose = 5,
        Debug = 6,
        Full = 7,
    }
}
