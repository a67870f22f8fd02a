/*
 * SORT capability: Version keeps the raw text the factory passes after SORT, such as =DISPLAY or
 * an empty string.
 */
using System;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP
{
    [Serializable]
    public class ImapSortExtension : ImapExtension
    {
        public string Version { get; set; }

        internal ImapSortExtension()
            : base( "SORT" )
        {
        }

        internal override void Parse( string value )
        {            
            Version = value;
        }
    }
}
