/*
 * THREAD capability: the factory passes the text after 'THREAD=', such as REFERENCES, and Parse
 * wraps it as Method.
 */
using System;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP
{
    [Serializable]
    public class ImapThreadExtension : ImapExtension
    {
        public ThreadMethod Method { get; set; }

        internal ImapThreadExtension()
            : base( "THREAD" )
        {
        }

        internal override void Parse( string value )
        {
            Method = new ThreadMethod( value );
        }
    }
}
