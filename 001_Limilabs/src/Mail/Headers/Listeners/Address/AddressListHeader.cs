/*
 * Keeps an address header's value as an observable list of MailAddress objects. The list is parsed
 * from the raw text after comments are removed and rendered back as a comma-separated, folded
 * list. Any change to the list marks the header dirty.
 */
using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Parsers;

namespace Limilabs.Mail.Headers.Listeners.Address
{
  [Serializable]
  [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
  class AddressListHeader : BaseHeader
  {
    NotifyCollection<MailAddress> _list;

    /// <summary>
    /// Gets or sets a value indicating whether this instance should render.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance should render; otherwise, <c>false</c>.
    /// </value>
    public bool ShouldRender { get; set; }

    public IList<MailAddress> Value
    {
      get { return _list; }
    }

    public override bool IsEmpty
    {
      get { return _list.Count == 0; }
    }

    public override void ParseHeaderValue(List<string> values)
    {
      base.ParseHeaderValue(values);

      // Only the first raw value is parsed, and any later values are ignored.
      if (values.Count == 0)
        _list = new NotifyCollection<MailAddress>();
      else
      {
        string value = new CommentsRemover().Remove(values[0]);
        _list = new NotifyCollection<MailAddress>(new MailAddressParser().Parse(value));
      }

      // ParseHeaderValue swaps in a new collection, so the dirty handler must be attached again to
      // it.
      _list.Change += (sender, args) => IsDirty = true;
    }

    public override List<string> GetHeaderValue()
    {
      if (!ShouldRender)
        return new List<string> { " " };

      // Addresses are joined with a comma and a folded line break, so two addresses a and b give
      // "a,\r\n\tb"; when rendering is off, the value is a single space instead.
      return new List<string> { String.Join(",\r\n\t", _list.ConvertAll(x => x.Render()).ToArray()) };
    }

    #region Contructor

    public AddressListHeader(string key)
      : base(key)
    {
      _list = new NotifyCollection<MailAddress>();
      _list.Change += (sender, args) => IsDirty = true;

      ShouldRender = true;
    }

    public override string ToString()
    {
      return _list.ToString();
    }

    #endregion
  }
}
