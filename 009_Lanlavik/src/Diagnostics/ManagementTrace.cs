namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// The trace of the service host management (services and channels opened and closed), at Verbose level.
    /// </summary>
    public static class ManagementTrace
    {
        public static void WriteLine(string message)
        {
            Trace.WriteLine("Management: " + message, TraceLevel.Verbose);
        }
    }
}
