/*
 * Turns backslash-escaped text into plain text by stepping through it with BackslashStringWalker
 * and appending each current character, translating escaped n and t to newline and tab.
 */
using System.Text;

namespace Limilabs.Parsers {
    class BackslashUnescaper {
        readonly BackslashStringWalker _walker;

        public BackslashUnescaper (string text) {
            _walker = new BackslashStringWalker(text);
        }

        public string Unescape () {
            var sb = new StringBuilder();
            while (_walker.MoveOneForward()) {
                sb.Append(CharAtIndex());
            }
            return sb.ToString();
        }

        char CharAtIndex () {
            var ch = _walker.CharAtIndex;
            if (!_walker.IsEscaped) {
                return ch;
            }

            switch (ch) {
            case 'n':
                return '\n';
            case 't':
                return '\t';
            // Any other escaped character stands for itself, so \q gives q and \\ gives one
            // backslash.
            default:
                return ch;
            }
        }
    }
}
