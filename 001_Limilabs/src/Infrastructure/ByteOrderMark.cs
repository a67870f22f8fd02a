/*
 * Detects and strips a leading U+FEFF byte order mark character; null and empty strings count as
 * having none.
 */
namespace Limilabs.Infrastructure
{
    static class ByteOrderMark
    {
        public static bool HasByteOrderMark(string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            return s[0] == '\xfeff';
        }

        public static string RemoveByteOrderMark(string s)
        {
            // Only one leading mark is removed.
            if (HasByteOrderMark(s))
                return s.Substring(1);
            return s;
        }
    }
}
