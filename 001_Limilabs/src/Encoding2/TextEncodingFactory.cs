using System.Text;
using Limilabs.Infrastructure;

namespace Limilabs.Encoding2 {
    /// <summary>
    /// A class to create Encoding from charset string.
    /// </summary>
    internal class TextEncodingFactory {
        /// <summary>
        /// Creates Encoding from the specified charset string.
        /// </summary>
        /// <param name="charset">The charset.</param>
        /// <returns></returns>
        public System.Text.Encoding GetEncoding(string charset) {
            // Used for a null or empty charset, and also when the runtime does not recognise the
            // name.
            var result = CommonEncodings.Default;
            if (!string.IsNullOrEmpty(charset)) {
                // An unknown charset name makes GetEncoding throw; the exception is swallowed so
                // decoding goes on with the default encoding.
                try {
                    result = System.Text.Encoding.GetEncoding(charset);
                } catch {
                    // note: not full encoding support but useful enough for most cases
                }
            }

            return result;
        }
    }
}
