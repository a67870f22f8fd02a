namespace Limilabs.Parsers
{
    internal abstract class Quotes
    {
        /// <summary>
        /// Escape \ with \\, and " with \"
        /// </summary>
        /// <param name="s">Escaped string.</param>
        public static string Escape(string s)
        {
            if (s == null)
                return null;

            // Backslashes are escaped first so that the backslashes added for quotes are not
            // doubled.
            return s.Replace(@"\", @"\\").Replace(@"""", @"\""");
        }

        /// <summary>
        /// Unescape \\ to \ and \" to "
        /// </summary>
        /// <param name="s">Unescaped string.</param>
        public static string Unescape(string s)
        {
            if (s == null)
                return null;

            // The two replacements run in sequence, so some inputs do not undo Escape exactly.
            return s.Replace(@"\\", @"\").Replace(@"\""", @"""");
        }

        /// <summary>
        /// Trim the string from whitespace and then remove first and last chars if they are both quotes.
        /// </summary>
        /// <param name="s">String to remove quotes from.</param>
        /// <returns>String without quotes at the beginning and end.</returns>
        public static string TrimRemove(string s)
        {
            if (s == null)
                return null;

            string trimmedString = s.Trim();

            // A lone quote character passes both checks, so the length is checked as well.
            if (trimmedString.Length >= 2 && trimmedString.StartsWith(@"""") && trimmedString.EndsWith(@""""))
                return trimmedString.Substring(1, trimmedString.Length - 2);

            // When there are no enclosing quotes the input is returned as given, without trimming.
            return s;
        }

        /// <summary>
        /// Remove the first and last chars if they are both quotes.
        /// </summary>
        /// <param name="s">String to remove quotes from.</param>
        /// <returns>String without quotes at the beginning and end.</returns>
        public static string Remove(string s)
        {
            if (s == null)
                return null;

            if (s.Length >= 2 && s.StartsWith(@"""") && s.EndsWith(@""""))
                return s.Substring(1, s.Length - 2);

            return s;
        }
    }
}
