using System;

namespace Limilabs.Infrastructure {
    internal class Base64 {
        /// <summary>
        /// Convers from Base64 encoding to string.
        /// </summary>
        /// <param name="base64String">The base64 string.</param>
        /// <returns></returns>
        public static string From(string base64String) {
            // The bytes are decoded with the library default encoding, so To and From match only
            // when both use that same encoding.
            var bytes = CommonEncodings.Default.GetString(Convert.FromBase64String(base64String));
            return bytes;
        }

        /// <summary>
        /// Converts a string to base64 encoding
        /// </summary>
        /// <param name="s">The string</param>
        /// <returns>Base64 encoded string</returns>
        public static string To(string s) {
            var bytes = CommonEncodings.Default.GetBytes(s);
            return Convert.ToBase64String(bytes);
        }
    }
}
