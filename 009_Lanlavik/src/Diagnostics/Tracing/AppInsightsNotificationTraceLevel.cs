namespace Lanlavik.Diagnostics.Tracing
{
    /// <summary>
    /// What is sent to Application Insights: nothing, errors only, informations, or every notification as it comes
    /// (no aggregation); Caller takes the level the calling client asks for.
    /// </summary>
    public enum AppInsightsNotificationTraceLevel
    {
        Disable = 0,
        Error = 1,
        Informational = 2,
        Notification = 3,
        Caller = 4,
    }
}
