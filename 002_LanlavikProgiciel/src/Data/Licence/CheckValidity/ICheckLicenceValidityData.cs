using System;

namespace Lanlavik.Progiciel.Data.Licence.CheckValidity
{
    /// <summary>
    /// Check validity
    /// </summary>
    public interface ICheckLicenceValidityData : ICheckLicenceData
    {
        /// <summary>
        /// Gets the last use date.
        /// </summary>
        /// <value>
        /// The last use date.
        /// </value>
        DateTime? LastUseDate { get; }

        /// <summary>
        /// Whether the client has paid his last payement and if he is not in a red zone for the minimum accepted payment asked client (<see cref="ProtectionMachine.MinimalDemandRedZone"/>).
        /// </summary>
        /// <returns>
        /// true if the client has paid is last payment and if he is not in a red zone for the minimal accepted payment asked client.
        /// </returns>
		bool ClientHasPaid();

        /// <summary>
        /// Check on the front end side if the licence has been canceled
        /// </summary>
        /// <returns>
        /// true if the licence has been canceled
        /// </returns>
        bool IsLicenceCanceled();

        /// <summary>
        /// Met à jour une licence voulut sur la machine.
        /// Renregistre la licence.
        /// </summary>
        /// <param name="installedLicence"></param>
        void SaveLicence(InstalledLicence installedLicence);

        /// <summary>
        /// Fonction applicative qui retourne la date de fin d'utilisation de l'application.
        /// </summary>
        DateTime ApplicationExpirationDate { get; }

        /// <summary>
        /// Got warning delay before licence expiration.
        /// </summary>
        int WarningDelayBeforeLicenceExpiration { get; }

        /// <summary>
        /// Got warning delay before secondary licence expiration.
        /// </summary>
        int WarningDelayBeforeSecondaryLicenceExpiration { get; }

        /// <summary>
        /// Gets the warning delay before demo expiration.
        /// </summary>
        /// <value>
        /// The warning delay before demo expiration.
        /// </value>
        int WarningDelayBeforeDemoExpiration { get; }

        /// <summary>
        /// Gets the warning delay before the volume exhausted warning.
        /// </summary>
        /// <value>The warning delay before the volumes exhausted warning.</value>
        int WarningDelayBeforeVolumesExhausted { get; }
        
		/// <summary>
		/// Gets the warning delay before the periodic volumes reporting exhausted warning.
		/// </summary>
		/// <value>The warning delay before the periodic volumes reporting exhausted warning.</value>
		int WarningDelayBeforePeriodicVolumesReportingExhausted { get; }

		/// <summary>
		/// Gets a value indicting if user can handle/gui the  warnings.
		/// </summary>
		/// <value>true if the user can handle/gui the warnings</value>
		bool UserCanHandleLicenceWarnings { get; }
    }

    /// <summary>
    /// Kind of locking
    /// </summary>
    public static class LockingReason
    {
	    /// <summary>
	    /// Expired licence.
	    /// </summary>
	    public const string ExpiredLicence = "EXPIRED_LICENCE";
	    /// <summary>
	    /// Expired license demo.
	    /// </summary>
	    public const string ExpiredDemo = "EXPIRED_DEMO";
	    /// <summary>
	    /// Licence applicative expirée
	    /// </summary>
		public const string ExpiredApplication = "EXPIRED_APPLICATION";
	    /// <summary>
		/// Secondary licence expired.
	    /// </summary>
	    public const string ExpiredSecondaryLicence = "EXPIRED_SECONDARY_LICENCE";
	    /// <summary>
	    /// Main licence not activated.
	    /// </summary>
	    public const string MainLicenceNotActivated = "MAIN_LICENCE_NOT_ACTIVATED";
	    /// <summary>
	    /// Volume exhausted.
	    /// </summary>
        public const string VolumeExhausted = "VOLUME_EXHAUSTED";
	    /// <summary>
	    /// Last periodic volumes reporting is too old.
	    /// </summary>
        public const string PeriodicVolumesReportingTooOld = "PERIODIC_VOLUMES_REPORTING_TOO_OLD";
	}
}
