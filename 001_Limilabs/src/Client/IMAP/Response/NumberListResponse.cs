/*
 * Turns the response line of an IMAP command into a list of numbers, read as longs from its
 * space-separated items.
 */
using System.Collections.Generic;

namespace Limilabs.Client.IMAP.Response
{
    internal class NumberListResponse : ResponseBase
    {
        public NumberListResponse(ImapResponse response, string command) :
            base(response, command)
        {
        }

        public virtual List<long> GetList()
        {
            var list = new List<long>();

            var line = GetResponseLine();
            if (string.IsNullOrEmpty(line))
                return list;

            // Example: " 4 17 " trims and splits to [4, 17]; any item that is not a number makes
            // long.Parse throw.
            var parts = line.Trim().Split(' ');
            foreach (var item in parts)
            {
                list.Add(long.Parse(item));
            }

            return list;
        }
    }
}
