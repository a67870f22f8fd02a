/*
 * Looks up a DKIM public key for a selector and domain and returns it as an RSA provider.
 * GetDomainKey builds the DNS name, checks the cache, and otherwise queries DNS over TCP for TXT
 * records. Only non-null keys are cached, so failed lookups run again on every call.
 */
using System.Security.Cryptography;
using Limilabs.Client.DNS.Client;
using Limilabs.Client.DNS.Query;
using Limilabs.Client.DNS.Records;
using Limilabs.Cryptography;
using Constants = Limilabs.Client.DNS.Constants;

namespace Limilabs.Mail.DKIM
{
  class DnsPublicKeyService
  {
    private readonly PublicKeyCache _cache = new PublicKeyCache();

    private string GetDomainKeyFromDns(string host)
    {
      using(var dns = DnsClientFactory.GetTCPClient())
      {
        dns.Connect();

        var request = new DnsQueryRequest(host, Constants.NsRecordType.TXT, Constants.NsClass.Inet);
        var response = dns.Resolve(request);
        if (response.Answers.Length == 0)
        {
          // No answers and no TXT answer both give null, which GetRSA logs as a key that was not
          // found.
          return null;
        }

        // Uses the first answer that is a TXT record; other record types are skipped.
        TxtRecord txtRecord = null;
        foreach (var record in response.Answers)
        {
          txtRecord = record as TxtRecord;
          if (txtRecord != null)
            break;
        }
        if (txtRecord == null)
        {
          return null;
        }
        var answer = DnsDomainKeyResponse.Parse(txtRecord.Text);
        return answer.PublicKey;
      }
    }

    internal string GetDomainKey(string selector, string domain)
    {
      // Example: selector "mail" and domain "example.com" give "mail._domainkey.example.com".
      var host = selector + "._domainkey." + domain;

      var base64 = _cache.GetDomainKeyFromCache(host);
      if (base64 == null)
      {
        base64 = GetDomainKeyFromDns(host);
        if(base64!=null)
          _cache.AddToCache(host, base64);
      }

      return base64;
    }

    public RSACryptoServiceProvider GetRSA(string selector, string domain)
    {
      var base64 = GetDomainKey(selector, domain);

      if (base64 == null)
      {
        Log.WriteLine(string.Format("Domain key for selector={0} and domain={1} was not found", selector, domain));
        return null;
      }

      var decoder = new PublicKeyAns1Reader();
      // The base64 p= value is decoded by PublicKeyAns1Reader into the returned
      // RSACryptoServiceProvider.
      return decoder.ReadFromBase64String(base64);
    }
  }
}
