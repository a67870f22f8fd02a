/*
 * Splits a header value into ids, one per call to MoveNext. An id is the text between '<' and '>'
 * or a run of non-whitespace outside brackets, and the call returns null once the text is used up.
 */
using System.Text;
using Limilabs.Parsers;

namespace Limilabs.Mail.Headers.Listeners.BrackedId
{
  class BracketIdTokenizer
  {
    readonly BackslashStringWalker _walker;
    readonly StringBuilder _current = new StringBuilder();
    bool _bracked;

    public BracketIdTokenizer(string text)
    {
      _walker = new BackslashStringWalker(text);
    }

    public string MoveNext()
    {
      _current.Length = 0;
      while (_walker.MoveOneForward())
      {
        if (IsWhitespace())
        {
          // Whitespace inside brackets is dropped, so "<a b>" yields "ab".
          if (_bracked)
            continue;

          if (_current.Length > 0)
            return _current.ToString();
        }
        else if (BracketEnd())
        {
          // A closing bracket ends the id even when it is empty, so "<>" yields an empty string
          // rather than null.
          _bracked = false;
          return _current.ToString();
        }
        else if (BracketStart())
          _bracked = true;
        else
          _current.Append(_walker.CharAtIndex);
      }

      // For "<a@x> b@y", successive calls return "a@x", then "b@y" from here at the end of the
      // text, then null.
      if (_current.Length > 0)
        return _current.ToString();
      return null;
    }

    bool IsWhitespace()
    {
      return _walker.IsUnescapedCharAtIndex(' ') || _walker.IsUnescapedCharAtIndex('\t');
    }

    bool BracketStart()
    {
      return _walker.IsUnescapedCharAtIndex('<');
    }

    bool BracketEnd()
    {
      return _walker.IsUnescapedCharAtIndex('>');
    }
  }
}
