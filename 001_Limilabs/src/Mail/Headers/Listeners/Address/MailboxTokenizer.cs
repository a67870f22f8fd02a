/*
 * Finds the commas that separate mailboxes in an address list, skipping commas inside double
 * quotes or inside a group that runs from ':' to ';'. State carries over between MoveNext calls,
 * and each call returns the next separator index, or -1 at the end.
 */
using System;
using Limilabs.Infrastructure;
using Limilabs.Parsers;

namespace Limilabs.Mail.Headers.Listeners.Address
{
  class MailboxTokenizer : ITokenizer
  {
    readonly BackslashStringWalker _walker;
    bool _quoted;
    int _group;

    public MailboxTokenizer(string text)
    {
      _walker = new BackslashStringWalker(text);
    }

    public int MoveNext()
    {
      while (MoveOneForward())
      {
        // For "Team: a@x, b@x;, c@x", the comma inside the group is skipped and the one after ';'
        // is returned.
        if (!_quoted && _group == 0 && _walker.IsUnescapedCharAtIndex(','))
          return _walker.Index;
      }

      return -1;
    }

    bool MoveOneForward()
    {
      if (!_walker.MoveOneForward())
        return false;

      if (_group == 0 && QuoteAtIndex())
        _quoted = !_quoted;

      if (!_quoted)
      {
        if (GroupListStart())
          _group += 1;

        if (GroupListEnd())
          _group -= 1;
      }

      return true;
    }

    bool QuoteAtIndex()
    {
      return _walker.IsUnescapedCharAtIndex('\"');
    }

    bool GroupListStart()
    {
      return _walker.IsUnescapedCharAtIndex(':');
    }

    bool GroupListEnd()
    {
      return _walker.IsUnescapedCharAtIndex(';');
    }
  }
}
