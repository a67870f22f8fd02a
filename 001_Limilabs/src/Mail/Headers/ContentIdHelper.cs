/*
 * Turns cid: references from HTML attributes into content IDs: GetContentId strips the scheme, and
 * DecodeContentId undoes percent escapes through GetEscapedHexString.
 */
using System;
using Limilabs.Infrastructure;
using System.Text;

namespace Limilabs.Mail.Headers
{
    /// <summary>
    /// http://www.w3.org/TR/html4/appendix/notes.html#h-B.2.1
    /// </summary>
    [Serializable]
    public class ContentIdHelper
    {
        /// <summary>
        /// Copies s, replacing each escape char and the two hex digits after it with the char of
        /// that byte value, so "image%201.jpg" becomes "image 1.jpg". Each escaped byte becomes its
        /// own char, so multi-byte sequences are not combined.
        /// </summary>
        static string GetEscapedHexString(string s, char escape)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;

            var result = new StringBuilder(s.Length);

            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == escape)
                {
                    // Two chars must follow the escape, so "a%4" fails here; non-hex digits make
                    // Convert.ToByte throw instead.
                    if (i + 2 >= s.Length)
                        throw new Exception("Error in QuotedPrintable string");

                    byte b = Convert.ToByte(s.Substring(i + 1, 2), 16);
                    result.Append(Convert.ToChar(b));
                    i += 2; //skip two next chars
                    continue;
                }

                result.Append(s[i]);
            }

            return result.ToString();
        }

        public static string DecodeContentId(string cid)
        {
            return GetEscapedHexString(cid, '%');
        }

        /// <summary>
        /// Returns content-id from the given HREF attribute, for example:
        /// <IMG src='cid:image1.jpg@01D0D0A5.B3E31780' />
        /// </summary>
        /// <param name="href">cid:image1.jpg@01D0D0A5.B3E31780</param>
        public static string GetContentId(string href)
        {
            Argument.IsNotNull(href, "href");
            // The prefix test is case-sensitive, so "CID:x" yields null.
            if (!href.StartsWith("cid:"))
                return null;

            return DecodeContentId(href.Substring(4));
        }
    }
}
