namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// Parameters of Trace.TrackEvent.
    /// </summary>
    public class TraceEventParameters : TraceParametersBase
    {
    }
}
