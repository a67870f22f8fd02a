/*
 * Keeps passwords out of clear text in two ways. CryptPassword gives a plain SHA-256 hex hash, and
 * EncodePassword gives a random salt and a PBKDF2 hash, both in Base64 and joined by a colon.
 * CheckPassword tells the two stored forms apart by that colon. It rebuilds the salted hash
 * through the same Derive, so the iteration count and hash size here must match those used when
 * the stored value was made.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Lanlavik.Security
{
    /// <summary>
    /// Passwords are never kept in clear: CryptPassword gives the hash a client sends (SHA-256, hexadecimal),
    /// EncodePassword the salted form a user directory stores ("salt:hash", PBKDF2).
    /// </summary>
    public static class PasswordHelper
    {
        private const int SaltSize = 16;
        private const int HashSize = 32;
        private const int Iterations = 10000;

        public static string CryptPassword(string password)
        {
            Requires.NotNull(password, nameof(password));
            using (var sha = SHA256.Create())
            {
                // BitConverter gives pairs such as "3F-A0", and dropping the dashes leaves 64
                // upper-case hex characters for the 32-byte hash.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", string.Empty);
            }
        }

        public static string EncodePassword(string password)
        {
            Requires.NotNull(password, nameof(password));
            byte[] salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
            {
                // A fresh random salt on each call makes two encodings of the same password
                // differ.
                random.GetBytes(salt);
            }

            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Derive(password, salt));
        }

        /// <summary>
        /// Whether the password matches the stored one: a salted form of EncodePassword, or else the hash of
        /// CryptPassword.
        /// </summary>
        public static bool CheckPassword(string password, string storedPassword)
        {
            if (password == null || string.IsNullOrEmpty(storedPassword))
            {
                return false;
            }

            int colon = storedPassword.IndexOf(':');
            if (colon < 0)
            {
                // Hex text holds no colon, so a value without one is taken as a CryptPassword
                // hash; the comparison ignores case, so lower-case hex matches too.
                return string.Equals(CryptPassword(password), storedPassword, StringComparison.OrdinalIgnoreCase);
            }

            try
            {
                byte[] salt = Convert.FromBase64String(storedPassword.Substring(0, colon));
                byte[] expected = Convert.FromBase64String(storedPassword.Substring(colon + 1));
                byte[] actual = Derive(password, salt);
                // Different lengths already make the result non-zero, and every byte up to the
                // shorter length is compared without stopping at the first difference.
                int difference = expected.Length ^ actual.Length;
                for (int index = 0; index < System.Math.Min(expected.Length, actual.Length); index++)
                {
                    difference |= expected[index] ^ actual[index];
                }

                return difference == 0;
            }
            catch (FormatException)
            {
                // A salt or hash part that is not valid Base64 counts as a mismatch rather than an
                // error.
                return false;
            }
        }

        private static byte[] Derive(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations))
            {
                return pbkdf2.GetBytes(HashSize);
            }
        }
    }
}
