namespace Limilabs.Encoding2 {
    /// <summary>
    /// Useful utilities for encodings.
    /// </summary>
    internal static class Bit7 {
        /// <summary>
        /// Check if it is a valid characher for not encoded text.
        /// </summary>
        /// <param name="character">The character.</param>
        /// <returns>
        /// 	<c>true</c> if [is valid character] [the specified character]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidCharacter(byte character) {
            // Accepts tab plus every byte from space through 127, so the DEL byte counts as valid
            // too.
            return character == 0x09 || (32 <= character && character <= 127);
        }
    }
}
