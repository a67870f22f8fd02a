using System;

namespace Lanlavik.Progiciel.Data.Licence
{
    static public class DefaultLicenceKeys
    {
        
        /// <summary>
        /// Runs once per application domain, on first use of the class, which SetDefaultLicenceKeys
        /// triggers.
        /// </summary>
        static DefaultLicenceKeys()
        {
            //Ajout de la clé de chiffrement par défaut
            KeysStore<PurchasedLicence>.RegisterCryptingKey(GetCryptingKey);
            //Ajout des clés de signature par défaut
            KeysStore<PurchasedLicence>.RegisterSigningPublicKey(GetClientPublicKey);
            // Several signing keys are registered, so a licence signed with any one of them can be
            // checked.
            KeysStore<PurchasedLicence>.RegisterSigningPublicKey(GetPublicKey);

            //Ajout de la clé temporaire pour la solution Profolia.
            if (DateTime.Now <= new DateTime(2013,03,31).AddDays(1))
                KeysStore<PurchasedLicence>.RegisterSigningPublicKey(GetProfoliaTemporaryPublicKey);
            
            //Ajout de la clé de signature pour les licences secondaires
            KeysStore<PurchasedLicence>.RegisterSigningPublicKey(GetSecondaryLicencePublicKey);

            // Volume data uses its own key store, separate from the licence keys.
            KeysStore<CheckVolumes.UsedVolumesData>.RegisterCryptingKey(GetUsedVolumesCryptingKey);
        }

        /// <summary>
        /// Empty on purpose: calling it is enough to trigger the static constructor.
        /// </summary>
        public static void SetDefaultLicenceKeys()
        {
            // pour forcer l'exécution du constructeur static
        }

        /// <summary>
        /// Retourne la clé de chiffrement.
        /// </summary>
        /// <returns>Un tableau d'octets contenant la clé.</returns>
        private static byte[] GetCryptingKey()
        {
            // Sixteen bytes, matching the 128-bit key size of CryptLicence.
            return new byte[16];
        }

        /// <summary>
        /// Retourne la clé publique.
        /// </summary>
        /// <returns>Un tableau d'octets contenant la clé.</returns>
        private static byte[] GetPublicKey()
        {
            return new byte[84];
        }

        /// <summary>
        /// Retourne la clé publique d'un revendeur.
        /// </summary>
        /// <returns>Un tableau d'octets contenant la clé.</returns>
        private static byte[] GetClientPublicKey()
        {
            return new byte[84];
        }

        /// <summary>
        /// Retourne la clé publique Profolia temporaire.
        /// </summary>
        /// <returns>Un tableau d'octets contenant la clé.</returns>
        private static byte[] GetProfoliaTemporaryPublicKey()
        {
            return new byte[84];
        }

        /// <summary>
        /// Retourne la clé lorsque le concsult ne voit pas la même adresse MAC.
        /// </summary>
        /// <returns>Un tableau d'octets contenant la clé.</returns>
        private static byte[] GetSecondaryLicencePublicKey()
        {
            return new byte[84];
        }

        /// <summary>
        /// Retourne la clé de chiffrement des volumes utilisés.
        /// </summary>
        /// <returns>Un tableau d'octets contenant la clé.</returns>
        private static byte[] GetUsedVolumesCryptingKey()
        {
            return new byte[16];
        }
    }
}
