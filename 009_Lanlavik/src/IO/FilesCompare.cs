using System;
using System.IO;
using System.Security.Cryptography;

namespace Lanlavik.IO
{
    /// <summary>
    /// Compares contents through their hash key (SHA-256, in base 64).
    /// </summary>
    public static class FilesCompare
    {
        public static string GenerateHashKey(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return GenerateHashKey(stream);
            }
        }

        public static string GenerateHashKey(Stream stream)
        {
            Requires.NotNull(stream, nameof(stream));
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(stream));
            }
        }

        /// <summary>
        /// Whether the file has the given hash key; false when the file does not exist.
        /// </summary>
        public static bool HashCompareFile(string filePath, string hashKey)
        {
            return File.Exists(filePath) && string.Equals(GenerateHashKey(filePath), hashKey, StringComparison.Ordinal);
        }

        public static bool CompareByteArrays(byte[] first, byte[] second)
        {
            return StreamHelper.CompareBytes(first, second);
        }
    }
}
