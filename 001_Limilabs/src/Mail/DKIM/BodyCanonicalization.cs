/*- Imports -------------------------------------------------------------------*/
using System;
using System.Collections.Generic;
using System.Text;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.DKIM
{
/*- Class Definition ----------------------------------------------------------*/
  class BodyCanonicalization
  {
    private readonly string _text;

    public BodyCanonicalization(string text)
    {
      _text = text;
    }

    /// <summary>
    /// Normalizes trailing line breaks to exactly one CRLF: text with none gets one appended, and
    /// extra ones are cut off, e.g. "a\r\n\r\n\r\n" counts 3, so 2*2=4 chars are removed, leaving
    /// "a\r\n"; empty or null input becomes a lone CRLF.
    /// </summary>
    public string Simple() {

      if (String.IsNullOrEmpty(_text))
        return Constant.CRLF;

      var newlines = CountNewLinesAtEnd();
      if (newlines == 0)
        return _text + Constant.CRLF;
      if (newlines > 1)
        return _text.Substring(0, _text.Length - (newlines - 1) * Constant.CRLF.Length);
      return _text;
    }
    
    /// <summary>
    /// Counts consecutive CRLF pairs at the end by testing ever shorter prefixes of the text,
    /// stepping back two characters per match.
    /// </summary>
    internal int CountNewLinesAtEnd() {

      if (String.IsNullOrEmpty(_text))
        return 0;

      int index = _text.Length;
      int count = 0;

      while (true) {
        var part = new StringPart(_text, 0, index);
        if (!part.EndsWith(Constant.CRLF))
          break;

        count++;

        // Stops before index could go below zero when the whole text is CRLF pairs.
        if (index < 2)
          break;
        index = index - 2;
      }

      return count;
    }

    /// <summary>
    /// Trims each line's trailing whitespace, passes it through ReplaceSimpleWhitespacesWithSpace,
    /// drops trailing empty lines and ends every kept line with CRLF; if all lines end up empty,
    /// the result is an empty string.
    /// </summary>
    public string Relaxed() {

      if (String.IsNullOrEmpty(_text))
        return Constant.CRLF;

      var result = new List<string>();

      var reader = new LineReader(_text);
      
      string line;
      while ((line = reader.ReadLineCRLF()) != null) {
        line = line.TrimEnd();
        line = line.ReplaceSimpleWhitespacesWithSpace();
        result.Add(line);
      }
      
      // remove empty lines (at end)
      RemoveEmptyLinesAtEnd(result);

      // combine
      var canonicalized = new StringBuilder();
      result.ForEach(x => canonicalized.Append(x).Append(Constant.CRLF));

      return canonicalized.ToString();
    }

    internal static void RemoveEmptyLinesAtEnd(List<string> lines) {

      while (lines.Count > 0 && lines[lines.Count - 1] == String.Empty)
        lines.RemoveAt(lines.Count - 1);
    }

    /// <summary>
    /// Removes every whitespace character, line breaks included; unlike the other two modes, empty
    /// input yields an empty string rather than CRLF.
    /// </summary>
    public string Nowsp() {

      if (String.IsNullOrEmpty(_text))
        return String.Empty;

      var canonicalized = new StringBuilder();

      foreach(char c in _text) {
        if (c == '\r' || c == '\n')
          continue;
        if (Char.IsWhiteSpace(c))
          continue;

        canonicalized.Append(c);
      }

      return canonicalized.ToString();
    }

    public string Canonicalize(CanonicalizationType canonicalizationType)
    {
      if (canonicalizationType == CanonicalizationType.Simple)
        return Simple();
      if (canonicalizationType == CanonicalizationType.Relaxed)
        return Relaxed();
      if (canonicalizationType == CanonicalizationType.Nowsp)
        return Nowsp();

      // Any value other than the three handled types is rejected here.
      throw new ArgumentOutOfRangeException("canonicalizationType: " + canonicalizationType);
    }
  }
}
