using System;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.DKIM
{
  class DKIMHashComputer
  {
    private readonly string _body;

    public DKIMHashComputer(string body)
    {
      _body = body;
    }

    public DKIMHashComputer(string body, Int32? length) 
    {
      _body = Truncate(body, length);
    }

    /// <summary>
    /// Keeps at most length characters, counted in characters before canonicalization; null length
    /// or a shorter body leaves it unchanged.
    /// </summary>
    internal static string Truncate(string body, Int32? length)
    {
      if (body == null)
      {
        return null;
      }

      if (length == null || body.Length < length)
      {
        return body;
      }

      return body.Substring(0, (Int32)length);
    }

    public byte[] ComputeHash(DKIMHashAlgorithm hashAlgorithmName, CanonicalizationType canonicalizationType)
    {
      Argument.IsNotNull(hashAlgorithmName, "hashAlgorithmName");
      Argument.IsNotNull(canonicalizationType, "canonicalizationType");
      
      var hash = hashAlgorithmName.Create();
      // An algorithm that cannot be created yields an empty hash, which will not match any real
      // body hash.
      if (hash == null)
      {
        return new byte[0];
      }

      var canonicalizedBody = new BodyCanonicalization(_body).Canonicalize(canonicalizationType);
      // Canonicalized text is encoded as ASCII before hashing.
      var bytes = CommonEncodings.ASCII.GetBytes(canonicalizedBody);

      var body = hash.ComputeHash(bytes);
      return body;
    }
  }
}
