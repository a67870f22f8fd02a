using System;
using System.Text;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.Headers.Infrastructure
{
  /// <summary>
  /// Keeps the raw text for simple canonicalization and derives normalized forms for relaxed and
  /// nowsp.
  /// </summary>
  [Serializable]
  internal class Header
  {
    public string NormalizedKey { get; private set; }
    public string RawKey { get; private set; }
    public string RawValue { get; private set; }
    public string RawValueWithoutFirstSpace { get; private set; }

    public string GetUnfoldedValue()
    {
      // Unfolding removes only CRLF; the whitespace of the folded line stays and Relax collapses
      // it.
      return RawValueWithoutFirstSpace.Replace("\r\n", "");
    }

    private Header(string rawKey)
    {
      RawKey = rawKey;
      // The name is trimmed and lower-cased for relaxed and nowsp; simple keeps RawKey unchanged.
      NormalizedKey = RawKey.Trim().ToLowerInvariant();
    }

    /// <summary>
    /// <para>Adds one whitespace following ':' char</para>
    /// <para>RawValue is created by adding one space before the given value</para>
    /// </summary>
    public Header(string rawKey, string rawValueWithoutSpace)
      : this(rawKey)
    {
      Argument.IsNotNullNorEmpty(rawKey, "rawKey");
      Argument.IsNotNull(rawValueWithoutSpace, "rawValueWithoutSpace");

      RawValueWithoutFirstSpace = rawValueWithoutSpace;
      RawValue = ' ' + rawValueWithoutSpace;
    }

    private void SetRawValue(string rawValue)
    {
      RawValue = rawValue;
      RawValueWithoutFirstSpace = RemoveFirstWhiteSpace(rawValue);
    }

    /// <summary>
    /// <para>Header fields are reformatted before hashing and signing.</para>
    /// <para>Forms a single line</para>
    /// <para>All whitespace characters at the end of unfolded lines are ignored.</para>
    /// <para>Squentially separated whitespaces are replaced with a single SP.</para>
    /// <para>Erases first whitespace character.</para>
    /// </summary>
    public string Relax()
    {
      var newValue = GetUnfoldedValue().ReplaceSimpleWhitespacesWithSpace();
      // E.g. "Subject: \r\n  Hi   there " becomes "subject:Hi there".
      return string.Format("{0}:{1}", NormalizedKey, newValue.Trim());
    }

    /// <summary>
    /// <para>No whitespace is allowed between the colon and the header field value.</para>
    /// <para>All whitespaces are removed.</para>
    /// <para>Header name is lowercase.</para>
    /// </summary>
    public string Nowsp()
    {
      // Removes whitespace inside the value as well, so "a b" becomes "ab".
      var newValue = RawValue.RemoveAllWhiteSpaces();
      return string.Format("{0}:{1}", NormalizedKey, newValue);
    }

    /// <summary>
    /// <para>Header fields are not subject to modification</para>
    /// </summary>
    public string Simple()
    {
      return string.Format("{0}:{1}", RawKey, RawValue);
    }

    /// <summary>
    /// Modifies header Value
    /// </summary>
    public void Replace(string oldValue, string newValue)
    {
      // Both raw forms are rebuilt so they stay consistent after the edit.
      SetRawValue(RawValue.Replace(oldValue, newValue));
    }

    public static string RemoveFirstWhiteSpace(string value)
    {
      if (value.Length > 0 && value[0].IsSimpleWhitespace())
      {
        return value.Substring(1);
      }

      return value;
    }

    public static Header Parse(string raw)
    {
      Header header;

      // Splits at the first colon only, so colons in the value survive. A line with no colon
      // becomes a key with an empty value.
      var parts = raw.Split(new[] {':'}, 2);
      if (parts.Length == 2)
      {
        header = new Header(parts[0]);
        header.SetRawValue(parts[1]);
      }
      else
      {
        header = new Header(raw);
        header.SetRawValue("");
      }

      return header;
    }

    public override string ToString()
    {
      return Relax();
    }

    public void Render(StringBuilder writer)
    {
      writer.AppendFormat("{0}:{1}\r\n", RawKey, RawValue);
    }
  }
}
