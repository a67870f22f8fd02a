/*
 * Walks a string one character at a time, treating a backslash as an escape marker: the backslash
 * is skipped and the character after it becomes current with IsEscaped set.
 */
namespace Limilabs.Parsers {
    class BackslashStringWalker {
        readonly StringWalker _walker;

        public bool IsEscaped { get; private set; }

        public char CharAtIndex => _walker.CharAtIndex;

        public int Index => _walker.Index;

        public BackslashStringWalker (string text) => _walker = new StringWalker(text);

        bool EscapeAtIndex () => _walker.CharAtIndex == '\\';

        public bool MoveOneForward () {
            IsEscaped = false;

            if (!_walker.MoveOneForward()) {
                return false;
            }

            // Example: on text a\\b the steps yield a, then a backslash flagged escaped, then b.
            if (EscapeAtIndex()) {
                IsEscaped = true;
                return _walker.MoveOneForward();
            }

            return true;
        }

        public void Reset () {
            _walker.Reset();
            IsEscaped = false;
        }

        public bool IsUnescapedCharAtIndex (char ch)
            => CharAtIndex == ch && !IsEscaped;
    }
}
