using System;
using System.Text;
using Limilabs.Encoding2.Headers;

using System.Globalization;

namespace Limilabs.Encoding2.Headers {
    /// <summary>
    /// Quoted Printable encoding and decoding for header fields.
    /// </summary>
    internal class HeaderQuotedPrintableEncoding : IHeaderEncoding
    {
        /// <summary>
        /// Decodes the specified encoded text.
        /// </summary>
        /// <param name="encodedText">The encoded text.</param>
        /// <param name="charset">The charset.</param>
        /// <returns></returns>
        public string Decode(string encodedText, System.Text.Encoding charset) {
            if (string.IsNullOrEmpty(encodedText))
                return encodedText;

            // The output can never be longer than the input, because each "=XX" becomes one byte;
            // it is cut to size at the end.
            var encoded = new byte[encodedText.Length];
            int insertIndex = 0;
            for (int i = 0; i < encodedText.Length; i++) {
                //ISO-8859-1: '='  is encoded as '=3D'
                if (encodedText[i] == '=') {
                    //sometimes attachment filenames are polluted by a trailing '='
                    if (i + 2 >= encodedText.Length) {
                        // Fewer than two characters follow this '=', so the remaining characters
                        // are copied literally instead of being decoded.
                        encoded[insertIndex++] = (int)'=';

                        if (i + 1 < encodedText.Length)
                            encoded[insertIndex++] = (byte)encodedText[i + 1];
                        
                        // Always true inside this branch, so the loop stops here and the line
                        // after it is never reached.
                        if (i + 2 >= encodedText.Length)
                            break;

                        encoded[insertIndex] = (byte)encodedText[i + 2];
                        break;
                    }

                    // A soft line break "=\r\n" produces no byte; the decrement cancels the
                    // increment at the bottom of the loop.
                    if (encodedText[i + 1] == '\r' &&
                        encodedText[i + 2] == '\n') {
                        insertIndex--;
                    }
                    else {
                        // For example "=C3" becomes the byte 0xC3; a non-hex pair makes Parse
                        // throw and goes to the literal fallback.
                        try {
                            //ISO-8859-1: Soft CRLF is not encoded unlike '='
                            encoded[insertIndex] = byte.Parse(encodedText.Substring(i + 1, 2), NumberStyles.HexNumber);
                        } catch {
                            //from rfc2045.txt
                            //   In this case the highest appropriate level of
                            //   error recovery would be for the receiving
                            //   implementation to treat the "=" as a literal
                            //   plain text "=" character, and continue
                            //   interpreting subsequent characters as basic
                            //   hexadecimal.

                            encoded[insertIndex++] = (int)'=';
                            // Three bytes are written but insertIndex moves only two here; the
                            // shared increment at the loop end supplies the third.
                            encoded[insertIndex++] = (byte)encodedText[i + 1];
                            encoded[insertIndex] = (byte)encodedText[i + 2];
                        }
                    }
                    // Skips the two characters just used, so together with the loop step three
                    // characters are consumed.
                    i += 2;
                }
                else if (encodedText[i] == '_') {
                    // In Q encoding, '_' always stands for a space (0x20).
                    encoded[insertIndex] = 0x20;
                }
                else {
                    // Casting to byte keeps only the low 8 bits of each character.
                    encoded[insertIndex] = (byte)encodedText[i];
                }
                insertIndex++;
            }
            Array.Resize(ref encoded, insertIndex);

            return charset.GetString(encoded);
        }

        /// <summary>
        /// Encodes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public string Encode(byte[] data) {
            if (data == null) return null;

            StringBuilder builder = new StringBuilder(data.Length);

            for (int i = 0; i < data.Length; i++) {
                byte item = data[i];
                // Anything outside the safe set is written as "=XX" in uppercase hex; for example
                // 0x3D ('=') becomes "=3D".
                if (IsValidCharacter(item)) {
                    if (item == 32) //space
                        builder.Append('_');
                    else
                        builder.Append((char)item);
                }
                else {
                    builder.Append('=');
                    builder.Append(ToHex(item));
                }
            }

            return builder.ToString();
        }
        
        /// <summary>
        /// Check if it is a valid characher for Q encoded header.
        /// </summary>
        /// <param name="character">The character.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid character] [the specified character]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidCharacter(byte character) {
            // This is the character set allowed in an encoded-word inside a phrase: letters,
            // digits, space and "!*+-/"; '=', '?' and '_' must always be escaped.
            if (0x61 <= character && character <= 0x7A)
                return true; //lowercase

            if (0x41 <= character && character <= 0x5A)
                return true; //uppercase

            if (0x30 <= character && character <= 0x39)
                return true; //number

            if (character == 0x20)
                return true; //space

            if (character == 0x21)
                return true; //exclamation mark

            if (character == 0x2A)
                return true;

            if (character == 0x2B)
                return true;

            if (character == 0x2D)
                return true;

            if (character == 0x2F)
                return true;

            return false;
        }

        private static string ToHex(byte character) {
            // The hex is padded to two digits; for example 10 becomes "0A".
            if (character < 16)
                return "0" + Convert.ToString(character, 16).ToUpper();
            return Convert.ToString(character, 16).ToUpper();
        }
    }
}
