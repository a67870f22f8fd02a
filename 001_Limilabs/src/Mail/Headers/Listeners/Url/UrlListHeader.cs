/*
 * Keeps a header value as an observable list of strings, parsed by BracketUrlTokenizer after
 * comments are removed. Each entry is rendered through BracketIdHeader.RenderWithBrackets, and
 * changes to the list mark the header dirty.
 */
using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Listeners.BrackedId;
using Limilabs.Mail.Headers.Parsers;

namespace Limilabs.Mail.Headers.Listeners.Url
{
  [Serializable]
  class UrlListHeader : BaseHeader
  {
    NotifyCollection<string> _list;

    public IList<string> Value
    {
      get { return _list; }
    }

    public UrlListHeader(string key)
      : base(key)
    {
      _list = new NotifyCollection<string>();
      _list.Change += (sender, args) => IsDirty = true;
    }

    public override bool IsEmpty
    {
      get { return _list.Count == 0; }
    }

    public override void ParseHeaderValue(List<string> value)
    {
      base.ParseHeaderValue(value);

      if (value.Count == 0)
        _list = new NotifyCollection<string>();
      else
        _list = Parse(value[0]);

      // A fresh collection replaces the old one on each parse, so the dirty handler is attached
      // again.
      _list.Change += (sender, args) => IsDirty = true;
    }

    public override List<string> GetHeaderValue()
    {
      // Entries are joined with a comma and a folded line break, so an empty list renders as an
      // empty string.
      return new List<string> { String.Join(",\r\n\t", _list.ConvertAll(x => BracketIdHeader.RenderWithBrackets(x)).ToArray()) };
    }

    internal static NotifyCollection<string> Parse(string text)
    {
      text = new CommentsRemover().Remove(text);

      var ids = new NotifyCollection<string>();
      if (String.IsNullOrEmpty(text))
        return ids;

      var tokenizer = new BracketUrlTokenizer(text);
      string id;
      while ((id = tokenizer.MoveNext()) != null)
      {
        ids.Add(id);
      }
      return ids;
    }
  }
}
