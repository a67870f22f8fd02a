using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Lanlavik.Progiciel.Data.Licence.SecondaryLicence
{
    /// <summary>
    /// Classe non serializable utiliser pour construire un binaire de licence secondaire
    /// </summary>
    internal static class SecondaryLicenceBuilder
    {
/// <summary>
        /// Génération d'une licence secondaire à partir de la licence
        /// </summary>
        /// <param name="data">Contexte d'utilisation de la licence</param>
        /// <returns>Flux contenant l'installation de licence secondaire</returns>
        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Ce stream doit rester ouvert après ce scope pour pouvoir être utilisé")]
        internal static Stream GetSecondaryLicence(ISecondaryLicenceBuilderData data)
        {
            // The source licence is read once here; every field of the secondary licence is
            // derived from it and from the settings carried by data.
            InstalledLicence secondaryLicence = SecondaryLicenceBuilder.GetSecondaryLicence(data.GetSourceLicence(), data);
            var licenceStream = new MemoryStream();
            try
            {
                // The signing key is swapped in only for the write below, so WriteLicenceToStream
                // signs with the secondary licence key.
                KeysStore<PurchasedLicence>.RegisterSigningPrivateKey(GetSecondaryLicencePrivateKey);
                LicenceDataContainer.WriteLicenceToStream(secondaryLicence, licenceStream);
                // Rewound so the caller can read the signed licence from the start; the stream is
                // returned open and the caller owns its disposal.
                licenceStream.Seek(0, SeekOrigin.Begin);
            }
            finally
            {
                // Restored in finally so that a failed write never leaves the secondary key
                // registered for later signing.
                KeysStore<PurchasedLicence>.RegisterSigningPrivateKey(GetDummyPrivateKey);
            }

            return licenceStream;
        }

        /// <summary>
        /// Genère une licence secondaire
        /// </summary>
        /// <param name="sourceLicence">Licence dont il faut générer une licence secondaire par dessus</param>
        /// <param name="data">Contexte d'utilisation de la licence</param>
        private static InstalledLicence GetSecondaryLicence(InstalledLicence sourceLicence, ISecondaryLicenceBuilderData data)
        {
            var licence = new InstalledLicence();

            licence.IsSecondaryLicence = true;
            licence.ActivationExpirationDate = sourceLicence.ActivationExpirationDate;

            foreach (Activity activity in sourceLicence.Activities)
            {
                licence.Activities.Add(activity);
            }

            foreach (Module module in sourceLicence.Modules)
            {
                licence.Modules.Add(module);
            }

            if (sourceLicence.Volumes != null)
            {
                foreach (Volume volume in sourceLicence.Volumes)
                {
                    licence.Volumes.Add(volume);
                }
            }

            licence.ApplicationName = sourceLicence.ApplicationName;
            licence.ClientId = sourceLicence.ClientId;
            licence.ClientKind = sourceLicence.ClientKind;
            licence.Country = sourceLicence.Country;
            licence.DateOfLastUse = sourceLicence.DateOfLastUse;
            licence.Domain = sourceLicence.Domain;
            licence.IsDemo = sourceLicence.IsDemo;
            licence.IsInternalLicence = sourceLicence.IsInternalLicence;
            licence.Language = sourceLicence.Language;
            licence.Product = sourceLicence.Product;
            licence.LicenceId = sourceLicence.LicenceId;

            // A lock caused by exhausted volume is not carried over, so the secondary licence
            // starts unlocked in that case; any other lock date and reason are copied as they are.
            if (!string.Equals(sourceLicence.LockingReason, "VOLUME_EXHAUSTED", StringComparison.Ordinal))
            {
                licence.LockingDate = sourceLicence.LockingDate;
                licence.LockingReason = sourceLicence.LockingReason;
            }

            licence.MaxAuthorizedVersion = sourceLicence.MaxAuthorizedVersion;
            licence.ProviderClientId = sourceLicence.ProviderClientId;

            if (data.OverrideAcceptedTermsOfUse)
            {
                // A licence whose client differs from its provider client gets its terms of use
                // forced to accepted; when the two ids match, the main licence's value is kept.
                if (sourceLicence.ClientId != sourceLicence.ProviderClientId)
                {
                    licence.AcceptedTermsOfUse = true;    
                }
                else
                {
                    // Si client final on récupère la valeur de termes d'utilisation de la licence principale
                    licence.AcceptedTermsOfUse = sourceLicence.AcceptedTermsOfUse;
                }
            }
            else
            {
                licence.AcceptedTermsOfUse = sourceLicence.AcceptedTermsOfUse;
            }


            // Règles de calcul d'expiration :
            // 01#.Normalement la date d'expiration de la licence 2ndaire = aujourdhui + le délai définit dans la configuration des licences
            // 02#.Si la licence source est une licence 2ndaire, on conserve la date d'expiration
            //    02_1#.Si la principal n'est pas activé qu'il y a une date d'expiration pour l'activation
            //          et que la date est inférieure à aujourd'hui + le délai
            //       02_1_1#.On prend la date d'activation, celle ci sera supérieure à aujourd'hui + le délai
            //    02_2#.Si la licence principal n'est pas activé :
            //       02_2_1# Si la date de verrouillage n'est pas renseigné
            //          02_2_1_1#.On prend la date d'activation si celle si est renseigné
            //    02_3#.On compare la date d'expiration de la licence principale et de la 2ndaire,
            //       on choisi la date d'expiration la plus proche


            licence.ActivationRequired = false;
            // The secondary licence never asks for activation itself; its limits come only from
            // the expiry and lock dates computed below.
            licence.LastActivation = null;
            // 01#
            licence.ExpirationDate = data.SystemDate.AddDays(data.SecondaryLicenceExpirationDelay);

            // 02#
            if (sourceLicence.IsSecondaryLicence)
            {
                // A secondary licence built from another secondary keeps that expiry unchanged, so
                // chaining never extends the validity.
                licence.ExpirationDate = sourceLicence.ExpirationDate;
            }
            else
            {
                // 02_1#
                if (sourceLicence.ActivationRequired && !sourceLicence.IsActivated)
                {
                    // Example: with a delay of 30 days, today plus 30 is the default; an
                    // activation deadline ten days away wins and becomes the expiry.
                    if ((sourceLicence.ActivationExpirationDate != null && sourceLicence.ActivationExpirationDate < licence.ExpirationDate))
                    {
                        licence.ExpirationDate = sourceLicence.ActivationExpirationDate;
                    }

                    // 02_2#
                    if (sourceLicence.LockingDate == null)
                    {
                        // Only when no lock is already set: the lock date becomes the activation
                        // deadline, which may be null and then leaves no lock.
                        licence.LockingDate = sourceLicence.ActivationExpirationDate;

                        if (sourceLicence.ActivationExpirationDate != null)
                        {
                            // The reason is set only when there really is a deadline, so a null
                            // lock date never carries a reason.
                            licence.LockingReason = "MAIN_LICENCE_NOT_ACTIVATED";
                        }
                    }
                }

                // 02_3#
                if (sourceLicence.ExpirationDate != null && sourceLicence.ExpirationDate.Value < licence.ExpirationDate.Value)
                {
                    licence.ExpirationDate = sourceLicence.ExpirationDate;
                }
            }

            return licence;
        }

        /// <summary>
        /// La clés privée est générée sur plus de 256 octets.
        /// </summary>
        private static byte[] GetSecondaryLicencePrivateKey()
        {
            return new byte[308];
        }

        /// <summary>
        /// La clés privée est générée sur plus de 256 octets.
        /// </summary>
        private static byte[] GetDummyPrivateKey()
        {
            return new byte[308];
        }
    }
}
