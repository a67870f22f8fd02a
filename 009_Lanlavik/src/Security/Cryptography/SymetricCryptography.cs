using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Lanlavik.Security.Cryptography
{
    /// <summary>
    /// AES-256 encryption of texts, given in base 64 with their IV first. The key is derived (SHA-256) from
    /// the key bytes given, or from the framework's own key for EncryptString/DecryptString. The IV is random, but
    /// EncryptString's is fixed: the same text gives the same result, as the keys derived from it need.
    /// </summary>
    public static class SymetricCryptography
    {
        private static readonly byte[] _frameworkKey = Encoding.UTF8.GetBytes(typeof(SymetricCryptography).FullName);

        public static string EncryptString(string value)
        {
            return EncryptWithAesToString(value, _frameworkKey, new byte[16]);
        }

        public static string DecryptString(string value)
        {
            return DecryptWithAesFromString(value, _frameworkKey);
        }

        public static string EncryptWithAesToString(string value, byte[] key)
        {
            return EncryptWithAesToString(value, key, null);
        }

        private static string EncryptWithAesToString(string value, byte[] key, byte[] iv)
        {
            if (value == null)
            {
                return null;
            }

            using (Aes aes = CreateAes(key))
            {
                if (iv == null)
                {
                    aes.GenerateIV();
                }
                else
                {
                    aes.IV = iv;
                }

                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(value);
                        crypto.Write(bytes, 0, bytes.Length);
                    }

                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// The clear text; a CryptographicException when the key is not the one it was encrypted with.
        /// </summary>
        public static string DecryptWithAesFromString(string value, byte[] key)
        {
            if (value == null)
            {
                return null;
            }

            byte[] data = Convert.FromBase64String(value);
            using (Aes aes = CreateAes(key))
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                if (data.Length < iv.Length)
                {
                    throw new CryptographicException("The text is not encrypted.");
                }

                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var input = new MemoryStream(data, iv.Length, data.Length - iv.Length))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static Aes CreateAes(byte[] key)
        {
            Requires.NotNull(key, nameof(key));
            Aes aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(key);
            }

            return aes;
        }
    }
}
