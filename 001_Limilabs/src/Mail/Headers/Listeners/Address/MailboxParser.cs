/*
 * Turns an address-list string into MailBox objects. MailboxTokenizer and Splitter cut the text at
 * top-level commas, and ParseOne matches each piece against one anchored regular expression to
 * pull out a display name and an address.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers.Parsers;
using Limilabs.Parsers;

namespace Limilabs.Mail.Headers.Listeners.Address
{
  class MailboxParser
  {
    const string _emailAddress = @"([^\s,;<>]*@[^\s,;<>]*?)";
    const string _emailAddressWithSpaces = @"([^,;<>]*@[^,;<>]*?)";

    const string _parserString =
        @"(""(?<name>.*?)""\s*<\s*(?<address>([^,;<>]*@[^,;<>]*?))\s*>" + // ["name"] <[address]>
        @"|""(?<name>.*?)""\s*<\s*>" +                                    // ["name"] <[]>
        @"|<\s*(?<address>([^,;<>]*@[^,;<>]*?))\s*>" +                    // <[address]>
        @"|(?<name>.*?)\s*<\s*(?<address>([^,;<>]*@[^,;<>]*?))\s*>" +     // [name] <[address]>
        @"|(?<address>([^\s,;<>]*@[^\s,;<>]*?))" +                        // [address]
        @"|(?<name>.*?)\s*(?<address>([^\s,;<>]*@[^\s,;<>]*?))" +         // [name] [address]
        @"|""(?<name>.*?)""" +                                            // quoted display name without email
        @"|(?<name>.+?)" +                                                 // display name without email
        ")";

    /// <summary>
    /// ExplicitCapture keeps only the named groups, and the ^ and $ anchors force the whole trimmed
    /// text to match a single alternative.
    /// </summary>
    static readonly Regex _parser = new Regex(
      String.Concat('^', _parserString, '$'),
      RegexOptions.ExplicitCapture);

    public MailBox ParseOne(string text)
    {
      text = text.Trim();
      Match match = _parser.Match(text);

      string name = null;
      string address = null;
      if (match.Success)
      {
        if (match.Groups["name"].Success)
        {
          name = match.Groups["name"].Value;
          // Unescaping runs before HeaderDecoder.Decode, so backslash escapes are already removed
          // when the name is decoded.
          string unescaped = new BackslashUnescaper(name).Unescape();
          name = HeaderDecoder.Decode(unescaped);
        }

        if (match.Groups["address"].Success)
          address = match.Groups["address"].Value.RemoveAllWhiteSpaces();
      }

      // When nothing matches, both name and address stay null, and the MailBox is still created
      // without validation.
      return MailBox.CreateWithoutValidation(address, name);
    }

    public List<MailBox> Parse(string text)
    {
      var mailboxes = new List<MailBox>();

      if (text == null)
        return mailboxes;

      if (text.Trim() == String.Empty)
        return mailboxes;

      var tzr = new MailboxTokenizer(text);
      var splitter = new Splitter(text);
      List<string> tokens = splitter.Split(tzr);


      foreach (string token in tokens)
      {
        mailboxes.Add(new MailboxParser().ParseOne(token));
      }

      return mailboxes;
    } 
  }
}
