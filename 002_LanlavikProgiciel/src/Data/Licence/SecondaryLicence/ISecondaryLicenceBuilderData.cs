using System;

namespace Lanlavik.Progiciel.Data.Licence.SecondaryLicence
{
    /// <summary>
    /// secondary licence builder
    /// </summary>
    public interface ISecondaryLicenceBuilderData
    {
        /// <summary>
        /// Gets a value indicating whether to ensure that the terms of use/commercial have been accepted.
        /// </summary>
        /// <value>
        /// <c>true</c> if [ensure terms of use/commercial is accepted]; otherwise, <c>false</c>.
        /// </value>
        bool OverrideAcceptedTermsOfUse { get; }

        /// <summary>
        /// Delay of estimated validity of secondary licences in days.
        /// </summary>
        int SecondaryLicenceExpirationDelay { get; }

        /// <summary>
        /// La date systeme.
        /// </summary>
        DateTime SystemDate { get; }

        /// <summary>
        /// Retourne la licence sources nécessaire au calcul des volumes.
        /// </summary>
        /// <returns>La licence sources nécessaire au calcul des volumes.</returns>
        InstalledLicence GetSourceLicence();
    }
}
