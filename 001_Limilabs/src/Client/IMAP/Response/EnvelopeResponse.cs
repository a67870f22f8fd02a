/*
 * Turns a FETCH response into envelopes: each message number and its joined fetch text from
 * GetFetchLines become one Envelope parsed from that text.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Response
{
    class EnvelopeResponse : FetchResponseBase 
    {
        public EnvelopeResponse( ImapResponse response )                
            : base( response )
        {            
        }
                
        public List<Envelope> GetEnvelopes( )
        {
            var result = new List<Envelope>();

            foreach ( var tmp in GetFetchLines() )
            {
                var envelope = new Envelope( tmp.Key ).Parse( tmp.Value );
                result.Add( envelope );
            }

            return result;
        }
    }
}
