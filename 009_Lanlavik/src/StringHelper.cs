using System;
using System.Globalization;

namespace Lanlavik
{
    public static class StringHelper
    {
        /// <summary>
        /// The dot used as decimal separator in invariant texts.
        /// </summary>
        public const char DecimalSeparatorDot = '.';

        /// <summary>
        /// Null, empty or only white spaces.
        /// </summary>
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Whether the text holds at least one of the characters.
        /// </summary>
        public static bool ContainsOneAtLeast(this string value, params char[] characters)
        {
            return !string.IsNullOrEmpty(value) && characters != null && value.IndexOfAny(characters) >= 0;
        }

        /// <summary>
        /// The word at the given position (from 1) of a text cut by the separator; empty when there is none.
        /// </summary>
        public static string ExtractWord(int position, string value, string separator)
        {
            if (string.IsNullOrEmpty(value) || position < 1)
            {
                return string.Empty;
            }

            string[] words = value.Split(new[] { separator }, StringSplitOptions.None);
            return position <= words.Length ? words[position - 1] : string.Empty;
        }

        /// <summary>
        /// Replaces the last occurrence of oldValue.
        /// </summary>
        public static string ReplaceLast(string value, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(oldValue))
            {
                return value;
            }

            int index = value.LastIndexOf(oldValue, StringComparison.Ordinal);
            return index < 0 ? value : value.Remove(index, oldValue.Length).Insert(index, newValue ?? string.Empty);
        }

        /// <summary>
        /// The text without any occurrence of the pattern.
        /// </summary>
        public static string RemoveTextPatternOccurences(string value, string pattern)
        {
            return string.IsNullOrEmpty(value) || string.IsNullOrEmpty(pattern) ? value : value.Replace(pattern, string.Empty);
        }
    }
}
