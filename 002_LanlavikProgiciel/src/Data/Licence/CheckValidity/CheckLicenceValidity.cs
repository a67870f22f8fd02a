using System;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Progiciel.Data.Licence.CheckVolumes;

namespace Lanlavik.Progiciel.Data.Licence.CheckValidity
{
    /// <summary>
    /// Helper permettant de vérifier la validité d'une licence et fournissant des messages d'erreurs.
    /// </summary>
    internal static class CheckLicenceValidity
    {
        #region métode privée

        /// <summary>
        /// Create a business result corresponding to the given parameters.
        /// </summary>
        /// <param name="level">Violation level.</param>
        /// <param name="errorKind">Type of error.</param>
        /// <param name="messageId">Business rule (or something else) description.</param>
        /// <param name="messageArgs">A list of string or object that can be formatted, usefull to tell why the rule is violated or something else</param>
        /// <returns>A business result.</returns>
        private static BusinessResult CreateBusinessResult(BusinessViolationLevel level, int errorKind, string messageId, params object[] messageArgs)
        {
            // Creates a result with a single violation that uses the message-code resource type.
            var br = new BusinessResult();
            br.Violations.Add(errorKind, level, ResourceTypes.MessageCode, messageId, messageArgs);
            return br;
        }

        /// <summary>
        /// Create a business result corresponding to the given parameters.
        /// </summary>
        /// <param name="level">Violation level.</param>
        /// <param name="errorKind">Type of error.</param>
        /// <param name="usedVolumes">Used volume list.</param>
        /// <param name="messageId">Business rule (or something else) description.</param>
        /// <param name="messageArgs">A list of string or object that can be formatted, usefull to tell why the rule is violated or something else</param>
        /// <returns>A business result.</returns>
        private static BusinessResult CreateBusinessResult(BusinessViolationLevel level, int errorKind, UsedVolumeCollection usedVolumes, string messageId, params object[] messageArgs)
        {
            var br = new BusinessResult();
            // Same as above, but attaches the exhausted volumes so the message can list them.
            br.Violations.Add(new VolumeViolation(errorKind, level, ResourceTypes.MessageCode, usedVolumes, messageId, messageArgs));
            return br;
        }
        #endregion

        /// <summary>
        /// Check if the licence is valid and return a business result describing the licence validity.
        /// </summary>
        /// <returns><see cref="LicenceValidity.None"/> if the licence is not valid.</returns>
        public static LicenceValidity CheckValidity(ICheckLicenceValidityData data, out BusinessResult br)
        {
            if (data == null || data.InstalledLicence == null)
            {
                throw new ArgumentNullException("data");
            }
            data.CurrentStep = ProtectionStep.Checking;

            var licence = data.InstalledLicence;
            br = null;

            // Exhausted volumes count only when the record-level ExhaustedVolumes flag is true;
            // otherwise individual Exhausted flags are ignored.
            UsedVolumeCollection exhaustedUsedVolumes = new UsedVolumeCollection();
            bool exhaustedVolume = false;
            // check exhausted volumes.
            if (licence.UsedVolumesData != null)
            {
                // A stored record that cannot be parsed throws LicenceFormatException from here,
                // before any date check runs.
                UsedVolumesData usedVolumesData = UsedVolumesDataContainer.Read(licence.UsedVolumesData);
                if (usedVolumesData != null && usedVolumesData.ExhaustedVolumes != null && usedVolumesData.ExhaustedVolumes.Value)
                {
                    foreach (var volume in usedVolumesData.UsedVolumes)
                        if (volume.Exhausted)
                        {
                            exhaustedVolume = true;
                            exhaustedUsedVolumes.Add(volume);
                        }
                }
            }

            // A clock set earlier than the last recorded use, or no recorded use at all, blocks
            // access. This is checked before every other rule.
            if (data.LastUseDate == null || data.SystemDate < data.LastUseDate)
            {
                br = CreateBusinessResult(BusinessViolationLevel.Warning, FrameworkBusinessErrorKinds.ProtectionRef.InvalidSystemDate, "Licence.Licence.InvalidSystemDateWarning");
                return LicenceValidity.None;
            }
            if (licence.IsInternalLicence && !data.IsEmployee)
            {
                br = CreateBusinessResult(BusinessViolationLevel.Warning, FrameworkBusinessErrorKinds.ProtectionRef.InternalUseLicence, "Licence.Licence.InternalUseLicenceWarning");
                return LicenceValidity.None;
            }
            // The unpaid check applies only when IsFah is set and the licence is neither internal,
            // demo nor used by an employee.
            if (!licence.IsInternalLicence && !data.IsEmployee && data.IsFah && !data.InstalledLicence.IsDemo && !data.ClientHasPaid())
            {
                br = CreateBusinessResult(BusinessViolationLevel.Warning, FrameworkBusinessErrorKinds.ProtectionRef.UnpaidBlockedAccess, "Licence.Licence.UnpaidBlockedAccessWarning");
                return LicenceValidity.None;
            }
            if (!licence.IsInternalLicence && !data.IsEmployee && !data.InstalledLicence.IsDemo && data.IsLicenceCanceled())
            {
                br = CreateBusinessResult(BusinessViolationLevel.Warning, FrameworkBusinessErrorKinds.ProtectionRef.CanceledLicence, "Licence.Licence.NoLicenceWarning_CANCELED_LICENCE");
                return LicenceValidity.None;
            }

            // Vérifie que la licence inst@llée permet de lancer une mise à jour plus récente de l'application
            if ((licence.LastActivation == null || (licence.LastActivation != null && licence.LastActivation.Version < data.MinAuthorizedVersion)) &&
                (!data.IsEmployee || licence.IsInternalLicence) && 
                data.SystemDate > licence.ActivationExpirationDate)
            {
                br = CreateBusinessResult(BusinessViolationLevel.Warning, FrameworkBusinessErrorKinds.ProtectionRef.ActivationDeadlineExceeded, "Licence.Licence.NoLicenceWarning_ActivationDeadlineExceeded");
                return LicenceValidity.None;
            }

            bool periodicVolumesReportingExpirationDateHasChanged = false;
            // A pay-as-you-go licence with no reporting deadline gets one here; the flag makes
            // sure that change is saved later.
            periodicVolumesReportingExpirationDateHasChanged = UpdateVolumesReportingExpirationDate(data, licence, periodicVolumesReportingExpirationDateHasChanged);

            #region Employee licence
            // Une licence inst@llée pour un collaborateur n'a pas de date de blocage, ni pour l'application ni pour les activités
            if (data.IsEmployee && !licence.IsInternalLicence && licence.IsDemo)
            {
                DateTime? lockingDate = licence.LockingDate;
                string lockingReason = licence.LockingReason;
                licence.LockingDate = null;
                licence.LockingReason = "";
                // Si on a modifié quelque chose, on actualise en base
                if (lockingDate != licence.LockingDate ||
                    lockingReason != licence.LockingReason)
                {
                    data.SaveLicence(licence);
                }
            }
            else if (!data.IsEmployee || licence.IsInternalLicence)
            #endregion
            #region User licence
            {
                DateTime? lockingDate = licence.LockingDate;
                string lockingReason = licence.LockingReason;

                int expirationWarningDelay;
                if (licence.IsSecondaryLicence)
                {
                    expirationWarningDelay = data.WarningDelayBeforeSecondaryLicenceExpiration;
                }
                else
                {
                    expirationWarningDelay = data.WarningDelayBeforeLicenceExpiration;
                }

                bool licenceHasExpired;

                if (licence.IsDemo)
                {
                    // Expiry is anticipated by the warning delay. For example, with a 15-day
                    // delay, a licence expiring on the 20th counts as expired from the 5th.
                    licenceHasExpired = licence.ExpirationDate.HasValue && licence.ExpirationDate.Value < data.SystemDate.AddDays(data.WarningDelayBeforeDemoExpiration);
                }
                else
                {
                    licenceHasExpired = licence.ExpirationDate.HasValue && licence.ExpirationDate.Value < data.SystemDate.AddDays(expirationWarningDelay);
                }

                bool applicationHasExpired = data.ApplicationExpirationDate < data.SystemDate.AddDays(expirationWarningDelay);
                bool periodicVolumesReportingHasExpired = false;

                // A deadline that was just set counts as expired only when it falls before today
                // plus the same delay, which cannot happen when both use that delay.
                periodicVolumesReportingHasExpired = CheckPeriodicReportingDateHasExpired(data, licence, periodicVolumesReportingExpirationDateHasChanged);

                // Check if the licence or app or volumes have expired
                if (licence.IsDemo || licenceHasExpired || applicationHasExpired || exhaustedVolume || periodicVolumesReportingHasExpired)
                {
                    // An existing locking date is never moved; only the first detected cause sets
                    // the date and the reason, in the order demo, licence, application, volumes,
                    // reporting.
                    if (licence.LockingDate == null)
                    {
                        if (licence.IsDemo)
                        {
                            licence.LockingDate = data.SystemDate.AddDays(data.WarningDelayBeforeDemoExpiration);
                            licence.LockingReason = "EXPIRED_DEMO";
                        }
                        else if (licenceHasExpired)
                        {
                            licence.LockingDate = data.SystemDate.AddDays(expirationWarningDelay);
                            if (licence.IsSecondaryLicence)
                            {
                                licence.LockingReason = "EXPIRED_SECONDARY_LICENCE";
                            }
                            else
                            {
                                licence.LockingReason = "EXPIRED_LICENCE";
                            }
                        }
                        else if (applicationHasExpired)
                        {
                            licence.LockingDate = data.SystemDate.AddDays(expirationWarningDelay);
                            licence.LockingReason = "EXPIRED_APPLICATION";
                        }
                        else if (exhaustedVolume)
                        {
                            // Exhausted volumes set a locking date only for a user who can handle
                            // licence warnings; otherwise no lock is set.
                            if (data.UserCanHandleLicenceWarnings)
                            {
                                licence.LockingDate = data.SystemDate.AddDays(data.WarningDelayBeforeVolumesExhausted);
                                licence.LockingReason = "VOLUME_EXHAUSTED";
                            }
                        }
                        else if (periodicVolumesReportingHasExpired)
                        {
                            licence.LockingDate = data.SystemDate.AddDays(data.WarningDelayBeforePeriodicVolumesReportingExhausted);
                            licence.LockingReason = "PERIODIC_VOLUMES_REPORTING_TOO_OLD";
                        }
                    }
                }
                else
                {
                    // When nothing is wrong, any earlier lock is lifted.
                    licence.LockingDate = null;
                    licence.LockingReason = "";
                }

                // Si on a modifié quelque chose, on actualise en base
                if (lockingDate != licence.LockingDate ||
                    lockingReason != licence.LockingReason || periodicVolumesReportingExpirationDateHasChanged)
                {
                    data.SaveLicence(licence);
                }
            }
            #endregion

            // Dates are compared without time, so the lock takes effect the day after the locking
            // date.
            if (licence.LockingDate != null &&
                data.SystemDate.Date > licence.LockingDate.Value.Date)
            {
                if (licence.ActivationRequired)
                {
                    // Past the locking date, an activated licence on the right machine drops to
                    // read-only, and any other machine gets no access.
                    if (licence.IsActivated && CheckMachineId(data, licence))
                    {
                        // Only VOLUME_EXHAUSTED results carry the list of exhausted volumes.
                        if (string.Equals(licence.LockingReason, "VOLUME_EXHAUSTED", StringComparison.Ordinal))
                        {
                            // The message id is built from the locking reason, so each reason
                            // string needs a matching resource key.
                            br = CreateBusinessResult(BusinessViolationLevel.Information, FrameworkBusinessErrorKinds.ProtectionRef.LockingDateExceededAndGoodMachine, exhaustedUsedVolumes, "Licence.Licence.ReadOnlyLicenceWarning_" + licence.LockingReason, licence.LockingDate.Value.ToShortDateString());
                        }
                        else
                        {
                            br = CreateBusinessResult(BusinessViolationLevel.Information, FrameworkBusinessErrorKinds.ProtectionRef.LockingDateExceededAndGoodMachine, "Licence.Licence.ReadOnlyLicenceWarning_" + licence.LockingReason, licence.LockingDate.Value.ToShortDateString());
                        }
                        return LicenceValidity.ReadOnly;
                    }
                    else
                    {
                        br = CreateBusinessResult(BusinessViolationLevel.Warning, FrameworkBusinessErrorKinds.ProtectionRef.LockingDateExceededAndBadMachine, "Licence.Licence.NoLicenceWarning_ActivationDeadlineExceeded");
                        return LicenceValidity.None;
                    }
                }
                else 
                {
                    if (string.Equals(licence.LockingReason, "VOLUME_EXHAUSTED", StringComparison.Ordinal))
                    {
                        br = CreateBusinessResult(BusinessViolationLevel.Warning, FrameworkBusinessErrorKinds.ProtectionRef.LockingDateExceeded, exhaustedUsedVolumes, "Licence.Licence.NoLicenceWarning_" + licence.LockingReason, licence.LockingDate.Value.ToShortDateString());
                    }
                    else
                    {
                        br = CreateBusinessResult(BusinessViolationLevel.Warning, FrameworkBusinessErrorKinds.ProtectionRef.LockingDateExceeded, "Licence.Licence.NoLicenceWarning_" + licence.LockingReason, licence.LockingDate.Value.ToShortDateString());
                    }
                    return LicenceValidity.None;
                }
            }
            else
            {
                // Activation is required on a bad machine and the activation deadline is exceeded.
                if ((licence.ActivationRequired && (CheckMachineId(data, licence) == false)) && (licence.ActivationExpirationDate == null || data.SystemDate.Date > licence.ActivationExpirationDate.Value.Date))
                {
                    br = CreateBusinessResult(BusinessViolationLevel.Warning, FrameworkBusinessErrorKinds.ProtectionRef.ActivationDateExceededAndBadMachine, "Licence.Licence.NoLicenceWarning_ActivationDeadlineExceeded");
                    return LicenceValidity.None;
                }
                
                // The licence is valid but will expire soon, a reminder is displayed.
                if (licence.LockingDate != null)
                {
                    if (string.Equals(licence.LockingReason, "VOLUME_EXHAUSTED", StringComparison.Ordinal))
                    {
                        br = CreateBusinessResult(BusinessViolationLevel.Information, FrameworkBusinessErrorKinds.ProtectionRef.BlockingDateIsNear, exhaustedUsedVolumes, "Licence.Licence.BlockingDateIsNearWarning_" + licence.LockingReason, licence.LockingDate.Value.ToShortDateString());
                    }
                    else
                    {
                        br = CreateBusinessResult(BusinessViolationLevel.Information, FrameworkBusinessErrorKinds.ProtectionRef.BlockingDateIsNear, "Licence.Licence.BlockingDateIsNearWarning_" + licence.LockingReason, licence.LockingDate.Value.ToShortDateString());
                    }
                }

                // No locking date in the future or delay exceeded but valid machine, so the licence is valid.
                if (br == null)
                    br = new BusinessResult();
                return LicenceValidity.ReadWrite;
            }
        }
        /// <summary>
        /// Update the volume report expiration date in the used volumes data and the licence.
        /// </summary>
        /// <param name="data">The license verification data.</param>
        /// <param name="licence">The licence.</param>
        /// <param name="periodicVolumesReportingExpirationDateHasChanged">True if the volume reporting expiration date should be change.</param>
        /// <returns>True if the update was made</returns>
        private static bool UpdateVolumesReportingExpirationDate(ICheckLicenceValidityData data, InstalledLicence licence, bool periodicVolumesReportingExpirationDateHasChanged)
        {
            if (licence.HasPayAsYouGoVolumes())
            {
                if (licence.PeriodicVolumesReportingExpirationDate == null)
                {
                    // The first deadline is today plus the reporting warning delay.
                    licence.PeriodicVolumesReportingExpirationDate = data.SystemDate.AddDays(data.WarningDelayBeforePeriodicVolumesReportingExhausted);
                    periodicVolumesReportingExpirationDateHasChanged = true;
                }
            }

            return periodicVolumesReportingExpirationDateHasChanged;
        }

        /// <summary>
        /// Check if the expiration date has been exceeded.
        /// </summary>
        /// <param name="data">The license verification data.</param>
        /// <param name="licence">The licence.</param>
        /// <param name="periodicVolumesReportingExpirationDateHasChanged">True if the volume reporting expiration date should be change.</param>
        /// <returns>True if the expiration date is exceeded</returns>
        private static bool CheckPeriodicReportingDateHasExpired(ICheckLicenceValidityData data, InstalledLicence licence, bool periodicVolumesReportingExpirationDateHasChanged)
        {
            bool periodicVolumesReportingHasExpired;
            if (periodicVolumesReportingExpirationDateHasChanged)
            {
                periodicVolumesReportingHasExpired = (licence.PeriodicVolumesReportingExpirationDate.Value < data.SystemDate.AddDays(data.WarningDelayBeforePeriodicVolumesReportingExhausted));
            }
            else
            {
                periodicVolumesReportingHasExpired = licence.HasPayAsYouGoVolumes()
                    && (licence.PeriodicVolumesReportingExpirationDate.Value < data.SystemDate);
            }

            return periodicVolumesReportingHasExpired;
        }

        private static bool CheckMachineId(ICheckLicenceValidityData Data, InstalledLicence licence)
        {
            // Employees pass the machine check on any machine.
            if (Data.IsEmployee) return true;
            if (licence.IsActivated)
                return GuidHelper.IsEqual(Data.MachineId, licence.LastActivation.MachineId);
            return false;
        }

        /// <summary>
        /// Licence validity violation.
        /// </summary>
        internal class VolumeViolation : BusinessViolation
        {
            UsedVolumeCollection _exhaustedUsedVolumes = new UsedVolumeCollection();

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="violationError">Violation error type identifier.</param>
            /// <param name="level">Violation level.</param>
            /// <param name="rt">Resource type.</param>
            /// <param name="usedVolumes">Used volumes.</param>
            /// <param name="idResource">Message ids.</param>
            /// <param name="arguments">Message arguments.</param>
            internal VolumeViolation(int violationError, BusinessViolationLevel level, ResourceTypes rt, UsedVolumeCollection usedVolumes, string idResource, params object[] arguments)
                : base(violationError, idResource, null, "", level, rt, arguments)
            {
                // A null list keeps the empty collection, so ExhaustedUsedVolumes is not null
                // after construction.
                if( usedVolumes != null )
                    this.ExhaustedUsedVolumes = usedVolumes;
            }

            /// <summary>
            /// Exhausted used volumes
            /// </summary>
            public UsedVolumeCollection ExhaustedUsedVolumes
            {
                get { return _exhaustedUsedVolumes; }
                set { _exhaustedUsedVolumes = value; }
            }

        }
    }
}
