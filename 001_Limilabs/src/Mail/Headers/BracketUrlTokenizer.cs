/*
 * Splits a header value into comma-separated items, one per MoveNext call, and drops spaces, tabs
 * and angle brackets. For "<a@b>, <c>", the calls return "a@b", then "c", then null.
 */
using System.Linq;
using System.Text;
using Limilabs.Infrastructure;
using Limilabs.Mail.Core;
using Limilabs.Parsers;

namespace Limilabs.Mail.Headers {
    internal class BracketUrlTokenizer {
        readonly StringWalker _walker;
        /// <summary>
        /// True between '&lt;' and '&gt;', so commas inside brackets stay part of the item; the
        /// flag carries over between MoveNext calls.
        /// </summary>
        bool _bracked;
        readonly StringBuilder _current = new StringBuilder();

        public BracketUrlTokenizer( string text ) {
            _walker = new StringWalker( text );
        }

        public string MoveNext() {
            _current.Length = 0;

            while ( _walker.MoveOneForward() ) {
                // A comma outside brackets ends the item and is consumed, so ",," yields empty
                // strings rather than null.
                if ( !_bracked && IsComma() ) {
                    return _current.ToString();
                }

                if ( IsWhitespace() ) {
                    continue;
                }

                if ( BracketStart() ) {
                    _bracked = true;
                    continue;
                }

                if ( BracketEnd() ) {
                    _bracked = false;
                    continue;
                }

                _current.Append( _walker.CharAtIndex );
            }

            // At the end of the text, a non-empty remainder is the last item, and null means there
            // are no more items.
            if ( _current.Length > 0 ) {
                return _current.ToString();
            }

            return null;
        }

        private bool IsComma() {
            return _walker.CharAtIndex == ',';
        }

        private bool IsWhitespace() {
            return _walker.CharAtIndex == ' ' ||
                _walker.CharAtIndex == '\t';
        }

        private bool BracketStart() {
            return _walker.CharAtIndex == '<';
        }

        private bool BracketEnd() {
            return _walker.CharAtIndex == '>';
        }
    }
}
