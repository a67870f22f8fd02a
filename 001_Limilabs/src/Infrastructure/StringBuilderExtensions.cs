using System.Text;

namespace Limilabs.Infrastructure {
    /// <summary>
    /// This class helps with using the StringBuilder class. It simply
    /// provides methods that this assmebly uses, that the StringBuilder
    /// lacks.
    /// </summary>
    internal static class StringBuilderExtensions {
        /// <summary>
        /// Returns true is StringBuilder ends with some text.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="end">The end.</param>
        /// <returns>
        /// 	<c>true</c> if the specified builder ends with; otherwise, <c>false</c>.
        /// </returns>
        public static bool EndsWith(StringBuilder builder, string end) {
            // Compares from the end backwards without calling ToString, so no copy of the
            // builder's contents is made.
            if (builder.Length < end.Length) return false;

            for (var i = 0; i < end.Length; i++) {
                if (builder[builder.Length - i - 1] != end[end.Length - i - 1])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true is StringBuilder starts with some text.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="start">The start.</param>
        /// <returns>
        /// 	<c>true</c> if the specified builder starts with; otherwise, <c>false</c>.
        /// </returns>
        public static bool StartsWith(StringBuilder builder, string start) {
            // An empty start string always matches.
            if (builder.Length < start.Length) return false;

            for (var i = 0; i < start.Length; i++) {
                if (builder[i] != start[i])
                    return false;
            }

            return true;
        }
    }
}
