/*
 * Renders labels as command arguments: each label is quote-escaped, IMAP UTF-7 encoded and
 * double-quoted, and the results are joined by spaces. Work and My Label give "Work" "My Label",
 * and an empty list gives an empty string.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Parsers;

namespace Limilabs.Client.IMAP
{
    class LabelList
    {
        private readonly List<string> _labels;
        
        public LabelList( List<string> labels )
        {
            _labels = labels;
        }

        public LabelList( string label )
        {
            _labels = new List<string>{label};
        }

        public string Render()
        {
            return string.Join(" ", _labels.ConvertAll( x => "\"" + EncodeLabel(x) + "\"" ).ToArray( ) );
        }

        static string EncodeLabel( string label )
        {
            return new Encoding2.ImapUTF7().Encode( Quotes.Escape( label ) );
        }
    }
}
