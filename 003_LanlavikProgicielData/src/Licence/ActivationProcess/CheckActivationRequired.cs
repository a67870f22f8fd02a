/*
 * Decides whether the installed licence needs activation, returning None, Optional or Mandatory
 * from the shared licence data and the running application's version. The constructor validates
 * its inputs, completes the version through GetCompleteVersion and sets the data object's
 * CurrentStep, so building the checker already records the step. IsActivationRequired then tests
 * its rules in a fixed order and the first match wins.
 */
using System;
using static Lanlavik.DateHelper;
using static Lanlavik.GuidHelper;
using static Lanlavik.VersionUtils;

namespace Lanlavik.Progiciel.Data.Licence.ActivationProcess
{
    /// <summary>
    /// Provide methods to check if activation is required
    /// </summary>
    internal class CheckActivationRequired
    {
        private const int DelayBeforeOptionalActivation = 30;
        private ICheckLicenceData Data { get; set; }
        private Version ApplicationVersion { get; set; }

        /// <summary>
        /// Initialize an instance of <see cref="CheckActivationRequired"/>
        /// </summary>
        /// <param name="data">ICheckLicenceData provided by the licence object</param>
        /// <param name="applicationVersion">Version of the application to check</param>
        public CheckActivationRequired(ICheckLicenceData data, Version applicationVersion)
        {
            // A null applicationVersion or InstalledLicence is also reported under the name data.
            if (data == null
                || data.InstalledLicence == null
                || applicationVersion == null)
                throw new ArgumentNullException(nameof(data));

            Data = data;

            ApplicationVersion = GetCompleteVersion(applicationVersion);

            Data.CurrentStep = ProtectionStep.CheckingActivationRequired;
        }

        /// <summary>
        /// Determine if activation is required
        /// </summary>
        /// <returns></returns>
        public ActivationRequired IsActivationRequired()
        {
            var licence = Data.InstalledLicence;

            if (licence.ClientKind == ClientKind.Mandat
                || !licence.ActivationRequired)
                return ActivationRequired.None;

            if (Data.IsEmployee && !licence.IsInternalLicence)
                return ActivationRequired.None;

            // For example, a non-employee whose last activation was recorded on another machine
            // gets Mandatory, or Optional when IsFah is set.
            if (!Data.IsEmployee && (licence.LastActivation == null || !IsEqual(Data.MachineId, licence.LastActivation.MachineId)))
            {
                if (Data.IsFah)
                    return ActivationRequired.Optional;

                return ActivationRequired.Mandatory;
            }

            // Employees skip the previous test, so LastActivation can still be null here.
            if (licence.LastActivation == null || licence.LastActivation.Version < Data.MinAuthorizedVersion)
            {
                if (Data.IsFah)
                    return ActivationRequired.Optional;

                return ActivationRequired.Mandatory;
            }

            // LastActivation is known to be non-null at this point, which the two helpers rely on.
            // Staleness only ever makes activation Optional, and only while connected.
            if ((NewApplicationVersionInstalledSinceLastActivation(licence) || LastActivationTooOld(licence))
                && Data.IsConnected)
                return ActivationRequired.Optional;

            return ActivationRequired.None;
        }

        private bool NewApplicationVersionInstalledSinceLastActivation(InstalledLicence licence)
        {
            return ApplicationVersion > licence.LastActivation.Version;
        }

        private bool LastActivationTooOld(InstalledLicence licence)
        {
            // For example, with an activation on day 0, the licence counts as too old once the
            // system date is later than day 30.
            return licence.LastActivation.Date.AddDays(DelayBeforeOptionalActivation).IsLessThan(Data.SystemDate, DateComparisonType.Date);
        }
    }
}
