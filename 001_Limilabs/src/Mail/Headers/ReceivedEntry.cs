/*
 * Holds one Received trace header entry and converts it to and from header text. Parse cuts the
 * text at its last semicolon and parses the part after it with DateTimeParser. It splits the part
 * before it with WhiteSpaceTokenizer and assigns the text after each keyword to the property of
 * that name. Render writes the non-empty properties back in a fixed keyword order, then a
 * semicolon and a date, so clause order can differ from the parsed text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Listeners.Date;
using Limilabs.Mail.Headers.Parsers;

// ReSharper disable CheckNamespace
namespace Limilabs.Mail.Headers
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Information about mail servers which the mail has gone through.
    /// </summary>
    [Serializable]
    public class ReceivedEntry
    {
        /// <summary>
        /// Keywords match by exact, case-sensitive whole-token comparison, so FROM in capitals is
        /// not treated as a keyword and ends up inside the preceding value.
        /// </summary>
        static readonly List<string> _keywords
            = new List<string>
            {
                "from", "by", "via", "with", "id", "for"
            };

        /// <summary>
        /// From.
        /// </summary>
        public string From
        {
            get;
            set;
        }

        /// <summary>
        /// By.
        /// </summary>
        public string By
        {
            get;
            set;
        }

        /// <summary>
        /// Via.
        /// </summary>
        public string Via
        {
            get;
            set;
        }

        /// <summary>
        /// With.
        /// </summary>
        public string With
        {
            get;
            set;
        }


        /// <summary>
        /// Id.
        /// </summary>
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// For.
        /// </summary>
        public string For
        {
            get;
            set;
        }

        /// <summary>
        /// Date.
        /// </summary>
        public DateTime? Date
        {
            get;
            set;
        }

        // Example:
        // from relay.example (localhost [127.0.0.1]) 
        //   by smtp.example (Postfix) with ESMTP 
        //   id A909AAD359 for <user@mail.example>; Sat,  
        //   1 Jun 2013 00:03:00 +0200 (CEST)
        internal static ReceivedEntry Parse(string s)
        {
          
            // Text with no semicolon is kept whole as clauses, and the null date text makes
            // DateTimeParser.Parse return null.
            var pair = SplitValuesAndDate(s);

            var entry =
                new ReceivedEntry
                    {
                        Date = DateTimeParser.Parse(pair.Second)
                    };

            var tokenizer = 
                new WhiteSpaceTokenizer(pair.First);

            // Whitespace runs are kept as tokens, so multi-word values keep their inner spacing
            // when they are joined again.
            List<string> tokens = 
                tokenizer.SplitIncludeSplitTokens();
       
            var map = 
                ParseKeyValue(tokens);

            entry.From = map["from"];
            entry.By = map["by"];
            entry.Via = map["via"];
            entry.With = map["with"];
            entry.Id = map["id"];
            entry.For = map["for"];

            return entry;
        }

        static SafeDictionary<string, string> ParseKeyValue(List<string> tokens)
        {
            var map = new SafeDictionary<string, string>();
            string lastKey = null;
            var sb = new StringBuilder();
            foreach (string token in tokens)
            {
                if (_keywords.Contains(token))
                {
                    if (lastKey != null)
                        map[lastKey] = sb.ToString().Trim();

                    // Text collected before the first keyword is discarded here when the buffer is
                    // reset; a repeated keyword overwrites its earlier value.
                    lastKey = token;
                    sb.Length = 0;
                }
                else
                {
                    // For example, from a b by c collects a, a space and b, together with the
                    // spaces next to the keywords, until by arrives; Trim then removes the outer
                    // spaces, leaving the value a b.
                    sb.Append(token);
                }
            }

            // The final keyword has no following keyword, so its value is stored after the loop.
            if (lastKey != null)
                map[lastKey] = sb.ToString().Trim();

            return map;
        }

        static Pair SplitValuesAndDate(string s)
        {
            var pair = new Pair();
            // The last semicolon is used, so semicolons earlier in the text stay in the clause
            // part.
            int lastIndexOf = s.LastIndexOf(";", StringComparison.Ordinal);
            if (lastIndexOf == -1)
            {
                pair.First = s;
                pair.Second = null;
            }
            else
            {
                pair.First = s.Substring(0, lastIndexOf);
                pair.Second = s.Substring(lastIndexOf + 1).Trim();
            }
            return pair;
        }

        /// <summary>
        /// Produces key and value pairs joined by single spaces, such as from a by b, followed by a
        /// semicolon and the date.
        /// </summary>
        internal string Render()
        {
            var writer = new StringBuilder();

            RenderKeyValue(writer, "from", From);
            RenderKeyValue(writer, "by", By);
            RenderKeyValue(writer, "via", Via);
            RenderKeyValue(writer, "with", With);
            RenderKeyValue(writer, "id", Id);
            RenderKeyValue(writer, "for", For);
            RenderDate(writer);

            return writer.ToString();
        }

        void RenderDate(StringBuilder writer)
        {
            writer.Append("; ");
            if (Date == null)
            {
                // A missing date is rendered as the current local time, so the output always ends
                // with a date.
                writer.Append(DateTimeParser.GetString(DateTime.Now));
                return;
            }
            writer.Append(DateTimeParser.GetString(Date.Value));
        }

        static void RenderKeyValue(StringBuilder sb, string key, string value)
        {
            if (String.IsNullOrEmpty(value))
                return;
            // Null or empty values are skipped entirely, and a space is added only between pairs,
            // never before the first.
            if (sb.Length > 0)
                sb.Append(" ");
            sb.Append(key);
            sb.Append(" ");
            sb.Append(value);
        }

        public override string ToString()
        {
            return Render();
        }
    }
}
