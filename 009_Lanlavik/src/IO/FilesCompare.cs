using System;
using System.IO;
using System.Security.Cryptography;

namespace Lanlavik.IO
{
    /// <summary>
    /// Compares contents through their hash key (SHA-1, in hexadecimal).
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
            using (var sha = SHA1.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Whether the file has the given hash key (case ignored), or the same content as the other file when
        /// another file is named; false when the file does not exist.
        /// </summary>
        public static bool HashCompareFile(string filePath, string hashKeyOrFilePath)
        {
            if (!File.Exists(filePath) || string.IsNullOrEmpty(hashKeyOrFilePath))
            {
                return false;
            }

            string expected = File.Exists(hashKeyOrFilePath) ? GenerateHashKey(hashKeyOrFilePath) : hashKeyOrFilePath;
            return string.Equals(GenerateHashKey(filePath), expected, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CompareByteArrays(byte[] first, byte[] second)
        {
            return StreamHelper.CompareBytes(first, second);
        }
    }
}
