namespace Lanlavik.IO
{
    /// <summary>
    /// The delimiters of delimited text (CSV): field separator, text field delimiter, and the optional escape
    /// character that makes the next character literal.
    /// </summary>
    public class DelimitedStringReader
    {
        public DelimitedStringReader()
        {
            FieldSeparator = ',';
            TextFieldDelimitor = '"';
        }

        public char FieldSeparator { get; set; }

        public char TextFieldDelimitor { get; set; }

        public char? EscapeChar { get; set; }

        /// <summary>
        /// Whether an escaped "n", "r" or "t" stands for a new line, a carriage return or a tab.
        /// </summary>
        public bool SubstituteSpecialChars { get; set; }

        /// <summary>
        /// When the character at index is the escape character and another follows, the character it stands for
        /// (the reader then skips the escape character); null otherwise.
        /// </summary>
        public char? ReadEscapeChar(string line, int index)
        {
            if (!EscapeChar.HasValue || line == null || index < 0 || index + 1 >= line.Length || line[index] != EscapeChar.Value)
            {
                return null;
            }

            char escaped = line[index + 1];
            if (SubstituteSpecialChars)
            {
                switch (escaped)
                {
                    case 'n': return '\n';
                    case 'r': return '\r';
                    case 't': return '\t';
                }
            }

            return escaped;
        }
    }
}
