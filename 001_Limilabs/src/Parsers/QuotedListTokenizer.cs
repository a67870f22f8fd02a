/*
 * Splits text on a chosen separator character but skips separators that are backslash-escaped or
 * inside double quotes. Split hands this tokenizer to Splitter, and MoveNext reports separator
 * positions. The walker tracks the position and escaping, and _quoted carries the in-quotes state
 * between calls.
 */
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.Strings;

namespace Limilabs.Parsers
{
    class QuotedListTokenizer : ITokenizer
    {
        readonly BackslashStringWalker _walker;
        readonly Splitter _splitter;

        readonly char _splitToken;

        internal int Index { get { return _walker.Index; } }

        public QuotedListTokenizer(string text, char splitToken)
        {
            _splitToken = splitToken;
            _walker = new BackslashStringWalker(text);
            _splitter = new Splitter(text);
        }

        public List<string> Split()
        {
            // Passing int.MaxValue puts no practical limit on the number of splits.
            return Split(int.MaxValue);
        }

        public List<string> Split(int maximumSplits)
        {
            return _splitter.Split(this, maximumSplits);
        }

        /// <summary>
        /// Returns the index of the next separator outside quotes, or -1 at the end. For a,"b,c",d
        /// with ',' it gives 1, then 7, then -1, skipping the comma at 4.
        /// </summary>
        public int MoveNext()
        {
            while (MoveOneForward())
            {
                if (_quoted)
                    continue;

                if (_walker.IsUnescapedCharAtIndex(_splitToken))
                    return _walker.Index;
            }
            return -1;
        }

        /// <summary>
        /// Toggled by each unescaped quote, so an unclosed quote makes every later separator count
        /// as quoted.
        /// </summary>
        bool _quoted;

        bool MoveOneForward()
        {
            if (!_walker.MoveOneForward())
                return false;

            if (QuoteAtIndex())
            {
                _quoted = !_quoted;
            }
            return true;
        }

        bool QuoteAtIndex()
        {
            return _walker.IsUnescapedCharAtIndex('"');
        }

    }
}
