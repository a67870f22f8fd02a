namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// How a trace line stands in the indented protocol of TraceHelper: a single line, or the start or end of a block.
    /// </summary>
    public enum TraceAppendLineMode
    {
        InLine = 0,
        Begin = 1,
        End = 2,
    }
}
