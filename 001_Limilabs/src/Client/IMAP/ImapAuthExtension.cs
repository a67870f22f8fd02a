/*
 * Capability entry for AUTH: the factory passes the text after 'AUTH=', such as PLAIN, to Parse,
 * which stores it as Method.
 */
using System;

namespace Limilabs.Client.IMAP
{
    [Serializable]
    public class ImapAuthExtension : ImapExtension
    {
        public ImapAuthenticationMethod Method { get; set; }

        internal ImapAuthExtension()
            : base( "AUTH" )
        {
        }

        internal override void Parse( string value )
        {
            Method = new ImapAuthenticationMethod( value );
        }
    }
}
