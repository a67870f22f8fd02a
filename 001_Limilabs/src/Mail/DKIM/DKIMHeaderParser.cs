/*
 * Turns a DKIM-Signature header value into a DKIMSignatureInfo by splitting it into tag=value
 * pairs and reading each tag. Parse replaces the stored list, so GetValue reflects the last header
 * parsed. The object initializer runs after the DKIMSignatureInfo constructor, so a missing tag
 * overwrites that default with null. The one exception is v=, which is not read, so Version keeps
 * the constructor's value.
 */
using System;
using System.Collections.Generic;
using Limilabs.Parsers;

namespace Limilabs.Mail.DKIM
{
  class DKIMHeaderParser
  {
    private NameValueList _list = new NameValueList();

    internal string GetValue(string key)
    {
      return _list[key];
    }

    public DKIMSignatureInfo Parse(string header)
    {
      _list = NameValueList.Parse(header);
      return new DKIMSignatureInfo
      {
        Selector = GetValue("s"),
        Domain = GetValue("d"),
        HeaderList = GetHeaderList(),
        BodyHash = GetBodyHash(),
        HashAlgorithmName = GetHashAlgorithmName(),
        HeaderCanonicalization = GetHeaderCanonicalization(),
        BodyCanonicalization = GetBodyCanonicalization(),
        SignatureTag = GetValue("b"),
        Length = GetLength(),
      };
    }

    private List<string> GetHeaderList()
    {
      var list = new List<string>();
      var hList = GetValue("h");
      if (string.IsNullOrEmpty(hList))
      {
        return list;
      }

      // Example: "From : To:Subject" yields From, To and Subject; a trailing colon adds an empty
      // string after trimming.
      foreach (var header in hList.Split(':'))
      {
        list.Add(header.Trim());
      }

      return list;
    }

    private byte[] GetBodyHash()
    {
      var value = GetValue("bh");
      try
      {
        return value == null ? null : Convert.FromBase64String(value);
      }
      catch
      {
        Log.WriteLine(string.Format("Can not decode base64 body hash value: bh={0}", value));
        // Invalid base64 gives an empty array rather than null, so a bad bh= stays distinguishable
        // from a missing one.
        return new byte[0];
      }
    }

    private DKIMHashAlgorithm GetHashAlgorithmName()
    {
      var value = GetValue("a");
      return value == null ? null : DKIMHashAlgorithm.FromName(value);
    }

    private CanonicalizationType GetHeaderCanonicalization()
    {
      var value = GetValue("c");
      if (value == null)
      {
        return null;
      }

      if (value.Contains("/"))
      {
        var pair = value.Split('/');
        // Example: c=relaxed/simple gives a relaxed header type, and c=relaxed alone also gives
        // relaxed.
        return ParseCanonicalizationType(pair[0]);
      }

      return ParseCanonicalizationType(value);
    }

    private CanonicalizationType GetBodyCanonicalization()
    {
      var value = GetValue("c");
      if (value == null)
      {
        return null;
      }

      if (value.Contains("/"))
      {
        var pair = value.Split('/');
        return ParseCanonicalizationType(pair[1]);
      }

      // Without a slash the body type is null; DKIMSignatureInfo.GetBodyCanonicalization later
      // treats null as simple.
      return null;
    }

    private static CanonicalizationType ParseCanonicalizationType(string canonicalizationType)
    {
      return new CanonicalizationType(canonicalizationType);
    }

    private int? GetLength()
    {
      var l = GetValue("l");
      // A non-numeric l= makes int.Parse throw out of Parse.
      return l == null ? default(int?) : int.Parse(l);
    }
  }
}
