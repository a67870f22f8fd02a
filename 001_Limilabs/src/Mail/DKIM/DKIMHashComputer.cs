/*
 * Computes the DKIM body hash. The body is canonicalized with the chosen type, cut to the optional
 * l= length, encoded as ASCII and hashed with the chosen algorithm.
 */
using System;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.DKIM
{
  class DKIMHashComputer
  {
    private readonly string _body;
    private readonly Int32? _length;

    public DKIMHashComputer(string body)
    {
      _body = body;
    }

    public DKIMHashComputer(string body, Int32? length) 
    {
      _body = body;
      _length = length;
    }

    /// <summary>
    /// Keeps at most length characters, counted in characters of the canonicalized body; null length
    /// or a shorter body leaves it unchanged.
    /// </summary>
    internal static string Truncate(string body, Int32? length)
    {
      if (body == null)
      {
        return null;
      }

      // Example: length 10 with a 25-character body keeps the first 10 characters; length 30
      // returns the whole body.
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
      if (hash == null)
      {
        // An empty array, not an exception, tells the caller that the hash algorithm could not be
        // created.
        return new byte[0];
      }

      // Truncation runs after canonicalization, so the length counts canonicalized characters, not
      // raw ones.
      var canonicalizedBody = Truncate(new BodyCanonicalization(_body).Canonicalize(canonicalizationType), _length);
      var bytes = CommonEncodings.ASCII.GetBytes(canonicalizedBody);

      var body = hash.ComputeHash(bytes);
      return body;
    }
  }
}
