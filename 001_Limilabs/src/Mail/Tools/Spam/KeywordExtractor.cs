using System;
using System.Collections.Generic;

namespace Limilabs.Mail.Tools.Spam
{
    /// <summary>
    /// Keyword is: continuous string of characters, separated by space
    /// </summary>
    internal class KeywordExtractor
    {
        public List<string> Extract(string text)
        {
            var result = new List<string>();

            if (String.IsNullOrEmpty(text))
                return result;

            // Split() with no arguments splits on any whitespace; empty pieces are dropped below.
            foreach (var w in text.Split())
            {
                // Only outer punctuation is trimmed; "e.g." becomes "e.g".
                var word = w.TrimEnd('.', ',', ';', '\'', '"', '!', '?', ')', ']', '}', '>');
                word = word.TrimStart('(', '[', '{', '\'', '"', '<');

                if (!String.IsNullOrEmpty(word))
                    result.Add(word);
            }

            return result;
        }
    }
}
