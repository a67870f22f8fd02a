/*
 * Groups the lines of a FETCH response by message number, so each message's data can be parsed as
 * one block of text.
 */
using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Response
{
    class FetchResponseBase
    {
        private readonly ImapResponse _response;
        public FetchResponseBase( ImapResponse response )
        {
            _response = response;
        }

        /// <summary>
        /// * 2 FETCH (INTERNALDATE ..)
        /// </summary>
        public Dictionary<long, StringPart> GetFetchLines()
        {
            var result = new Dictionary<long, StringPart>();

            long key = -1;

            foreach ( string line in _response.Lines )
            {
                // Splitting into at most four tokens keeps the whole item list in the last token:
                // '* 2 FETCH (UID 7 ...)' gives *, 2, FETCH and '(UID 7 ...)'.
                var tokens = new StringPart( line ).Split( " ", 4 );

                if ( IsStarFetch( tokens ) )
                {
                    key = long.Parse( tokens[1] );

                    // Handle exceptional circumstances:
                    if (!result.ContainsKey(key))
                        result.Add( key, tokens[3] );
                
                    continue;
                }

                // Later lines without a leading * token are joined to the current message with
                // CRLF. Lines before the first FETCH are dropped, and other * lines are skipped
                // without changing the current message.
                if ( !IsStar( tokens ) && key != -1 )
                {
                    result[ key ] = result[ key ] + "\r\n" + line;
                    continue;
                }
            }

            return result;
        }

        static bool IsStar( List<StringPart> tmp )
        {
            return tmp.Count > 0 && (string)tmp[0] == "*";
        }

        static bool IsStarFetch( List<StringPart> tmp )
        {
            return tmp.Count == 4 && (string)tmp[0] == "*" && (string)tmp[2] == "FETCH";
        }
    }

}
