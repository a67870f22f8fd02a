/*
 * Parses the text of a DKIM key DNS TXT record into its t, g, h, k, s, p, v and n tags. A property
 * is null when its tag is missing; DnsPublicKeyService reads only PublicKey.
 */
using System;
using Limilabs.Parsers;

namespace Limilabs.Mail.DKIM
{
  class DnsDomainKeyResponse
  {
    public string Notes { get; private set; }
    public string PublicKey { get; private set; }
    public string Version { get; private set; }
    public string Granularity { get; private set; }
    public string HashAlgorithm { get; private set; }
    public string ServiceType { get; private set; }
    public string Flags { get; private set; }
    public string KeyType { get; private set; }

    public static DnsDomainKeyResponse Parse(string text)
    {
      NameValueList list = NameValueList.Parse(text);

      return new DnsDomainKeyResponse
      {
        Flags = list["t"],
        Granularity = list["g"],
        HashAlgorithm = list["h"],
        KeyType = list["k"],
        ServiceType = list["s"],
        PublicKey = list["p"],
        Version = list["v"],
        Notes = list["n"]
      };
    }
  }
}
