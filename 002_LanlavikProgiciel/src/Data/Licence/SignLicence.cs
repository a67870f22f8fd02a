using System.Collections.ObjectModel;
using System.Security.Cryptography;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Signe ou vérifie la signature d'une clef
    /// </summary>
    internal class SignLicence
    {
        private const int _keyLength = 512;
        private const string _hashAlgorithm = "SHA1";

        /// <summary>
        /// Signe une clef
        /// </summary>
        /// <param name="data"></param>
        /// <param name="privateKey"></param>
        /// <returns></returns>
        internal static byte[] Sign(byte[] data, byte[] privateKey)
        {
            // ImportCspBlob replaces the key, so the key's size comes from the blob, not from
            // _keyLength.
            RSACryptoServiceProvider rsa =
                new RSACryptoServiceProvider(_keyLength);
            rsa.ImportCspBlob(privateKey);
            HashAlgorithm hash = HashAlgorithm.Create(_hashAlgorithm);
            // privateKey must be a CSP blob that includes the private part. The data is hashed
            // with SHA1 before signing.
            return rsa.SignData(data, hash);
        }

        /// <summary>
        /// Vérifie la signature d'une clef
        /// </summary>
        /// <param name="data"></param>
        /// <param name="publicKeys"></param>
        /// <param name="signature"></param>
        /// <returns></returns>
        internal static bool VerifyData(byte[] data, Collection<KeyEntry> publicKeys, byte[] signature)
        {
            // One provider is reused, and each import replaces the previous key. The first key
            // that verifies returns true, and an empty key list returns false.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(_keyLength);
            foreach (KeyEntry k in publicKeys)
            {
                rsa.ImportCspBlob(k.GetKey());
                HashAlgorithm hash = HashAlgorithm.Create(_hashAlgorithm);
                if (rsa.VerifyData(data, hash, signature))
                    return true;
            }
            return false;
        }
    }
}
