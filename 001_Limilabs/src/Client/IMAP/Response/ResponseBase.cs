/*
 * Serves as the base for responses read from untagged lines with a fixed prefix. GetResponseLines
 * keeps the matching lines with the prefix cut off, and GetResponseLine returns the last one, or
 * null when none match. With '* THREAD ', '* THREAD (1 2)' yields '(1 2)'.
 */
using System.Collections.Generic;
using Limilabs.Client.IMAP.Response;

namespace Limilabs.Client.IMAP.Response
{
    class ResponseBase
    {
        private readonly ImapResponse _response;
        private readonly string _command;

        protected ResponseBase( ImapResponse response, string command )
        {
            _response = response;
            _command = command;
        }

        protected List<string> GetResponseLines()
        {
            return _response.Lines.
                FindAll( x => x.StartsWith( _command ) ).
                ConvertAll( x => RemoveCommandAtStart( x ) );
        }

        protected string GetResponseLine()
        {
            return GetResponseLines().FindLast( x => true );
        }

        string RemoveCommandAtStart( string line )
        {
            return line.Remove( 0, _command.Length );
        }
    }
}
