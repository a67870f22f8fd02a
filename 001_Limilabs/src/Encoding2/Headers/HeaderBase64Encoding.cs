using System;
using System.Text;
using Limilabs.Encoding2.Headers;

using Limilabs.Infrastructure;

namespace Limilabs.Encoding2.Headers {
    /// <summary>
    /// Base64 encoding and decoding for header fields.
    /// </summary>
    internal class HeaderBase64Encoding : IHeaderEncoding
    {
        /// <summary>
        /// Encodes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public string Encode(byte[] data) {
            var result = Convert.ToBase64String(data);
            // Any trailing line break is removed so the result can be placed inside an
            // encoded-word.
            return MonoBug.RemoveLastLineBreak(result);
        }

        /// <summary>
        /// Decodes the specified encoded text.
        /// </summary>
        /// <param name="encodedText">The encoded text.</param>
        /// <param name="charset">The charset.</param>
        /// <returns></returns>
        public string Decode(string encodedText, System.Text.Encoding charset) {
            // Null and empty input are returned unchanged, without decoding.
            if (encodedText == null || encodedText.Length == 0) return encodedText;

            var bytes = new Base64Encoding().Decode((StringPart)encodedText);
            return charset.GetString(bytes);
        }
    }
}
