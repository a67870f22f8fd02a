/*
 * Builds one GmailMessageLabels per message in a FETCH response, decoding each message's fetch
 * text from IMAP UTF-7 before parsing so that label names come out decoded.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Parsers;
using Limilabs.Client.IMAP.Infrastructure;
using Limilabs.Mail;

namespace Limilabs.Client.IMAP.Response
{
    class GmailLabelsResponse : FetchResponseBase
    {
        public GmailLabelsResponse( ImapResponse response )
            : base( response )
        {
        }

        public List<GmailMessageLabels> GetLabels()
        {
            var result = new List<GmailMessageLabels>();

            foreach ( var tmp in GetFetchLines() )
            {
                var label = new GmailMessageLabels( tmp.Key );
                label.Parse(new Encoding2.ImapUTF7().Decode(tmp.Value));

                result.Add(label);
            }

            return result;
        }
    }
}
