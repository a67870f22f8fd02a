/*
 * Turns an arbitrary path into a file name with no characters the platform forbids, swapping each
 * forbidden character for '_'. GetSafeFileName cleans invalid path characters first so
 * Path.GetFileName can take the last segment, then cleans invalid file-name characters in that
 * segment. Null or empty input gets a random name built once per instance, so repeated calls on
 * one instance return the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Limilabs.Infrastructure {
    [Serializable]
    internal class SafeFileName {
        private readonly string _constantRandomFileName = GenerateRandomFileName();

        private static readonly List<char> _invalidPathChars = new List<char>(Path.GetInvalidPathChars());
        private static readonly List<char> _invalidFileNameChars = new List<char>(Path.GetInvalidFileNameChars());

        public string GetSafeFileName(string unsafePath) {
            if (string.IsNullOrEmpty(unsafePath))
                return _constantRandomFileName;

            // Cleaning path characters first means Path.GetFileName only ever sees a path free of
            // invalid path characters.
            var validPath = MakeValidPath(unsafePath);
            var fileName = Path.GetFileName(validPath);
            return MakeValidFileName(fileName);
        }

        internal static string GenerateRandomFileName() {
            // Gives "att_" plus a 32-digit hex GUID without dashes, plus ".dat".
            return string.Format("att_{0}.dat", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Ensures that the specified file name string is valid (doesn't contain invalid characters)
        /// </summary>
        /// <param name="unsafeFileName">The file name.</param>
        /// <returns></returns>
        public static string MakeValidFileName(string unsafeFileName) {
            return ReplaceChars(unsafeFileName, _invalidFileNameChars);
        }

        private static string MakeValidPath(string unsafePath) {
            return ReplaceChars(unsafePath, _invalidPathChars);
        }

        /// <summary>
        /// Each matching character becomes one '_', so the output is always as long as the input.
        /// </summary>
        private static string ReplaceChars(string s, ICollection<char> charsToReplace) {
            var result = new StringBuilder(s.Length);
            foreach (var character in s) {
                if (charsToReplace.Contains(character)) {
                    result.Append('_');
                    continue;
                }

                result.Append(character);
            }
            return result.ToString();
        }
    }
}
