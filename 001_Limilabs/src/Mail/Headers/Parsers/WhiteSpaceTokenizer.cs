/*
 * Splits header text into alternating runs of whitespace and non-whitespace, keeping the
 * whitespace runs as tokens so that the pieces join back into the original text. Characters inside
 * parentheses, and escaped characters, never start or end a run. MoveNext stops at each run
 * boundary, and SplitIncludeSplitTokens cuts the text at the walker index at each stop.
 */
using System.Collections.Generic;
using Limilabs.Parsers;

// ReSharper disable CheckNamespace
namespace Limilabs.Mail.Headers.Parsers
// ReSharper restore CheckNamespace
{
    class WhiteSpaceTokenizer
    {
        readonly string _text;
        readonly BackslashStringWalker _walker;

        /// <summary>
        /// Set by an opening parenthesis and cleared by the next closing one, with no nesting
        /// count, so the first closing parenthesis ends the comment.
        /// </summary>
        bool _comment;
        bool _whiteSpace;

        public WhiteSpaceTokenizer(string text)
        {
            _text = text;
            _walker = new BackslashStringWalker(text);
        }

        internal bool MoveNext()
        {
            while (MoveOneForward())
            {
                

                // we are inside a comment or at an escaped char (ignore \ )
                if (_comment || _walker.IsEscaped)
                    continue;

                // we are not in whitespace yet, prepare to report it
                if (IsWhiteSpaceAtIndex() && !_whiteSpace)
                {
                    _whiteSpace = true;
                    return true;
                }

                bool isNotWhitespace = !IsWhiteSpaceAtIndex();

                // we already started whitespace and we are not in it anymore
                if (isNotWhitespace && _whiteSpace)
                {
                    _whiteSpace = false;
                    return true;
                }
            }
            return false;
        }

        public List<string> SplitIncludeSplitTokens()
        {
            var results = new List<string>();
            int start = 0;

            while (MoveNext())
            {
                int end = _walker.Index;
                // For example, by followed by two spaces and x gives by, then the two spaces, then
                // x as the last piece.
                results.Add(_text.Substring(start, end - start));
                start = end;
            }

            // The text after the last boundary is always added, so input with no boundaries yields
            // a single piece.
            results.Add(_text.Substring(start, _text.Length - start));

            return results;
        }

        bool MoveOneForward()
        {
            if (!_walker.MoveOneForward())
                return false;

            if (CommentStart() && !_comment)
                _comment = true;
            else if (CommentEnd() && _comment)
                _comment = false;

            return true;
        }

        bool CommentStart()
        {
            return _walker.CharAtIndex == '(';
        }

        bool CommentEnd()
        {
            return _walker.CharAtIndex == ')';
        }

        protected bool IsWhiteSpaceAtIndex()
        {
            return char.IsWhiteSpace(_walker.CharAtIndex);
        }
    }
}
