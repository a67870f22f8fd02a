using System.Security.Cryptography;

namespace Lanlavik.Progiciel.Data.Licence
{
    internal class CryptLicence
    {
        /// <summary>
        /// Key size in bits, so keys must be 16 bytes.
        /// </summary>
        private const int _keySize = 128;

        /// <summary>
        /// Retourne l'instance du fournisseur de solution crypté qui sera utilisée par la licence.
        /// </summary>
        /// <returns>La solution de chiffrement choisisse pour toutes les licences.</returns>
        private static AesManaged _getAesProvider()
        {
            AesManaged provider = new AesManaged();
            provider.KeySize = _keySize;
            // CBC needs the same IV for encryption and decryption; Crypt returns it so it can be
            // stored with the data.
            provider.Mode = CipherMode.CBC;
            provider.Padding = PaddingMode.PKCS7;

            return provider;
        }

        /// <summary>
        /// Méthode de déchiffrement d'une licence.
        /// </summary>
        /// <param name="data">Les données chiffrées.</param>
        /// <param name="key">La clé de chiffrement.</param>
        /// <param name="iv">Le vecteur d'initialisation.</param>
        /// <returns>Le core de la licence déchiffrés.</returns>
        internal static byte[] UnCrypt(byte[] data, byte[] key, byte[] iv)
        {
            AesManaged provider = _getAesProvider();
            provider.Key = key;
            provider.IV = iv;
            
            // Key and IV are passed directly as well, so the values set on the provider above are
            // not the ones used.
            ICryptoTransform decryptor = provider.CreateDecryptor(key, iv);
            // Wrong key, IV or padding makes this throw a CryptographicException; the provider and
            // transform are never disposed.
            return decryptor.TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Méthode de chiffrement d'une licence.
        /// </summary>
        /// <param name="data">Le core de la licence non chiffrés.</param>
        /// <param name="key">La clé de chiffrement.</param>
        /// <param name="iv">Le vecteur d'initialisation généré lors de l'appel de la méthode.</param>
        /// <returns>Les données chiffrées.</returns>
        internal static byte[] Crypt(byte[] data, byte[] key, out byte[] iv)
        {
            AesManaged provider = _getAesProvider();
            provider.Key = key;
            // A fresh IV per call, so encrypting the same data twice gives different output.
            provider.GenerateIV();
            iv = provider.IV;

            ICryptoTransform encryptor = provider.CreateEncryptor(key, iv);
            return encryptor.TransformFinalBlock(data, 0, data.Length);
        }
    }
}
