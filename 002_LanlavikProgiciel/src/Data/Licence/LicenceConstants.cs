namespace Lanlavik.Progiciel.Data.Licence
{
	internal static class LicenceConstants
	{
		/// <summary>
		/// All delays here are counts of days.
		/// </summary>
		public static readonly int WarningDelayBeforeDemoExpiration = 30;  // 30 days warning before the end of a licence demo
		/// <summary>
		/// Sixty days covers a month before expiry plus a month of reduced volumes.
		/// </summary>
		public static readonly int WarningDelayBeforeLicenceExpiration = 60; // warning before the end of a licence (60 days by default (a month and a month down in volumes))
		public static readonly int WarningDelayBeforeSecondaryLicenceExpiration = 30; // 30 days warning before the end of a secondary licence
		public static readonly int WarningDelayBeforeVolumesExhausted = 60; // warning before the end of volumes
		public static readonly int WarningDelayBeforeActivation = 14; // 14 days warning before alert for Activation
		/// <summary>
		/// Unlike the others, this counts days after the reporting date rather than before it.
		/// </summary>
		public static readonly int DelayBeforePeriodicVolumesReportingExhausted = 15; // 15 days after periodic volumes reporting date
	}
}
