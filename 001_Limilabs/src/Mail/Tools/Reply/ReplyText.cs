/*
 * Removes the block of quoted lines, those starting with ">", from the end of plain text and
 * returns the remaining lines joined with CRLF.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.Tools.Reply
{
    /// <summary>
    /// Extracted from original
    /// </summary>
    internal class ReplyText
    {
        public string Extract(string plainText)
        {
            var text = new Text(plainText);
            var lines = text.ReadLines();

            var result = new List<string>();
            // Scanning from the last line, the first line without ">" stops the removal, and every
            // line above it is kept, quoted or not. For example, "Hi", "> a", "Ok", "> b" gives
            // "Hi", "> a", "Ok". A trailing blank line stops removal at once.
            lines.Reverse();

            bool removingAllow = true;
            foreach (var line in lines)
            {
                if (!line.StartsWith(">"))
                    removingAllow = false;

                if (!removingAllow)
                    result.Add(line);
            }
            result.Reverse();

            return string.Join("\r\n", result.ToArray());
        }
    }
}
