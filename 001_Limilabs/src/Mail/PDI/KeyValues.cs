using System;
using System.Collections.Generic;
using Limilabs.Parsers;

namespace Limilabs.Mail.PDI
{
    /// <summary>
    /// Represents a collection of values for a specified key.
    /// </summary>
    [Serializable]
    public class KeyValues
    {
        /// <summary>Gets or sets key.</summary>
        public string Key { get; set; }

        /// <summary>Gets values list.</summary>
        public List<string> Values { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyValues"/> class.
        /// </summary>
        /// <param name="key">Key name</param>
        public KeyValues(string key)
            : this(key, new List<string>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyValues"/> class.
        /// </summary>
        /// <param name="key">Key name.</param>
        /// <param name="value">Value for key.</param>
        public KeyValues(string key, string value)
            : this(key, new List<string> {value})
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyValues"/> class.
        /// </summary>
        /// <param name="key">Key name.</param>
        /// <param name="values">Collection of values for key.</param>
        public KeyValues(string key, List<string> values)
        {
            Key = key;
            Values = values;
        }

        /// <summary>
        /// Splits on the first unquoted '=' only, then unescapes the key. Example: ROLE=CHAIR gives
        /// key ROLE and values [CHAIR]. Without '=', the key keeps an empty value list.
        /// </summary>
        internal static KeyValues Parse(string keyAndValue)
        {
            List<string> split = new QuotedListTokenizer(keyAndValue, '=').Split(2);
            string key = new BackslashUnescaper(split[0]).Unescape();
            KeyValues container = new KeyValues(key);
            if (split.Count == 2)
            {
                string cleaned = split[1];
                // Values are split on commas outside quotes, and each one is unescaped.
                container.Values =
                    new QuotedListTokenizer(cleaned, ',')
                        .Split()
                        .ConvertAll(x => new BackslashUnescaper(Quotes.Remove(x)).Unescape());
            }
            return container;
        }

        internal string Render()
        {
            // A key with no values is written alone, without '='. This mirrors Parse.
            if (Values.Count == 0)
                return Escape(Key);

            string value = string.Join(",", Values.ConvertAll(x => RenderValue(x)).ToArray());
            return string.Format("{0}={1}", Escape(Key), value);
        }

        internal static string RenderValue(string value)
        {
            // Values containing ';', ':' or ',' are quoted, with inner quotes escaped by a
            // backslash. Other values only have newlines escaped as \n.
            if (value.Contains(";") || value.Contains(":") || value.Contains(","))
                return '"' + value.Replace("\"", "\\\"") + '"';
            return value.Replace("\n", "\\n");
        }

        internal static string Escape(string value)
        {
            // The backslash is escaped first, so the backslashes added by the later replacements
            // are not doubled.
            return value
                .Replace("\\", "\\\\")
                .Replace("\n", "\\n")
                .Replace(",", "\\,")
                .Replace(":", "\\:")
                .Replace(";", "\\;");
        }
    }
}
