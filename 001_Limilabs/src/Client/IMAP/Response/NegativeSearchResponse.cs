/*
 * Reads a charset list from the additional response text. When the parsed text starts with
 * BADCHARSET, the values of the next group are returned, so BADCHARSET (UTF-8 US-ASCII) gives both
 * names. Otherwise, including on null or empty text, the list is empty.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Response
{
    class NegativeSearchResponse
    {
        private readonly ImapResponse _response;

        public NegativeSearchResponse( ImapResponse response )
        {
            _response = response;
        }

        public List<string> GetCharsets()
        {
            List<string> result = new List<string>();

            string pars = _response.AdditionalResponse;

            if ( string.IsNullOrEmpty( pars ) )
                return result;

            var tmp = new ParenthesesTreeParser( pars ).Parse();

            if ( tmp.Count >= 2 && tmp[0].Value == "BADCHARSET" )
            {
                result.AddRange( tmp[1].Children.ConvertAll( x => x.Value ) );
            }

            return result;
        }
    }
}
