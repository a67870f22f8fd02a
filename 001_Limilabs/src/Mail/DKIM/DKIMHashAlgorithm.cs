/*
 * Pairs a DKIM algorithm tag such as rsa-sha256 with the hash name passed to HashAlgorithm.Create.
 * Instances come from a tag, from an XML-signature URI or from the two static constants.
 */
using System;
using System.Security.Cryptography;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.DKIM
{
  [Serializable]
  public class DKIMHashAlgorithm : BasicConstant
  {
    internal string RSAName { get; private set; }

    private DKIMHashAlgorithm(string name, string rsaName) : base(name)
    {
      Argument.IsNotNull(rsaName, "rsaName");
      RSAName = rsaName;
    }

    internal static DKIMHashAlgorithm FromName(string dkimName)
    {
      dkimName = dkimName.ToLowerInvariant();
      // Example: "RSA-SHA256" lowercases to "rsa-sha256" and gives RSAName "sha256"; a tag without
      // the "rsa-" prefix keeps its whole text as RSAName.
      return new DKIMHashAlgorithm(dkimName, dkimName.Replace("rsa-", ""));
    }

    internal static DKIMHashAlgorithm FromW3Uri(string uri)
    {
      switch (uri)
      {
        case "http://www.w3.org/2000/09/xmldsig#rsa-sha1":
          return SHA1;

        case "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256":
          return SHA256;
      }

      // Any other URI, including null, falls back to SHA1 instead of failing.
      return SHA1;
    }

    internal HashAlgorithm Create()
    {
      try
      {
        return HashAlgorithm.Create(RSAName);
      }
      catch (Exception e)
      {
        Log.WriteLine("Unable to create HashAlgorithm from '" + RSAName + "'. Exception occurred: " + e);
      }

      // When creation throws, the error is logged and null is returned, so callers such as
      // DKIMHashComputer must check for null.
      return null;
    }

    public static DKIMHashAlgorithm SHA1 = new DKIMHashAlgorithm("rsa-sha1", "sha1");
    public static DKIMHashAlgorithm SHA256 = new DKIMHashAlgorithm("rsa-sha256", "sha256");
  }
}
