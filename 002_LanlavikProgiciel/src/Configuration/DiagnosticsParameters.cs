namespace Lanlavik.Progiciel.Configuration
{
    /// <summary>
    /// Diagnostics settings received from the remote configuration; unset values leave the local
    /// setup values in force.
    /// </summary>
    public sealed class DiagnosticsParameters
    {
        private static readonly DiagnosticsParameters _default = new DiagnosticsParameters();

        public static DiagnosticsParameters Default
        {
            get { return _default; }
        }

        public RemoteConfigurationParameters RemoteConfiguration { get; } = new RemoteConfigurationParameters();
    }

    public sealed class RemoteConfigurationParameters
    {
        public AppInsightsParameters AppInsights { get; } = new AppInsightsParameters();
    }

    public sealed class AppInsightsParameters
    {
        public int? NotificationsLevel { get; set; }

        public string InstrumentationKey { get; set; }
    }
}
