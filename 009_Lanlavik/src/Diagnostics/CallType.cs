namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// Kind of call written in a trace line (TraceHelper.ParseEventMethodName reads these names back).
    /// </summary>
    public enum CallType
    {
        Method = 0,
        Event = 1,
        Command = 2,
    }
}
