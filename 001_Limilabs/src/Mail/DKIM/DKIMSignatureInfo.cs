/*
 * Holds the tags of one DKIM signature. It is built either by DKIMHeaderParser from a received
 * header or with signing defaults by the constructor. Render writes the tags back as a tag=value
 * list in a fixed order. GetErrors checks the same fields and resolves a null algorithm or null
 * canonicalizations to the defaults used when signing or verifying. BodyHash must be set before
 * Render, since Convert.ToBase64String throws on null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Limilabs.Parsers;

namespace Limilabs.Mail.DKIM
{
  [Serializable]
  public class DKIMSignatureInfo
  {
    public String Selector { get; set; }
    public String Version { get; set; }
    public String Domain { get; set; }
    public List<String> HeaderList { get; set; }
    public DKIMHashAlgorithm HashAlgorithmName { get; set; }
    public CanonicalizationType HeaderCanonicalization { get; set; }
    public CanonicalizationType BodyCanonicalization { get; set; }
    public int? Length { get; set; }
    internal byte[] BodyHash { get; set; }
    internal string SignatureTag { get; set; }

    /// <summary>
    /// Membership is tested with List.Contains, so a parsed instance passes only if it compares
    /// equal to one of these constants.
    /// </summary>
    readonly List<DKIMHashAlgorithm> _validHashAlgorithms = new List<DKIMHashAlgorithm> {
      DKIMHashAlgorithm.SHA1,
      DKIMHashAlgorithm.SHA256 };

    readonly List<CanonicalizationType> _validCanonicalizations = new List<CanonicalizationType> {
      CanonicalizationType.Nowsp,
      CanonicalizationType.Relaxed,
      CanonicalizationType.Simple };

    public DKIMSignatureInfo()
    {
      HeaderCanonicalization = CanonicalizationType.Relaxed;
      BodyCanonicalization = CanonicalizationType.Relaxed;
      // Signing defaults cover From, To and Subject; the parser replaces this list with the
      // received h= tag, which may be empty.
      HeaderList = new List<string> { "From", "To", "Subject" };
      HashAlgorithmName = DKIMHashAlgorithm.SHA256;
      Version = "1";
    }

    internal byte[] GetSignature()
    {
      return Convert.FromBase64String(SignatureTag);
    }

    internal void SetSignature(byte[] signature)
    {
      SignatureTag = Convert.ToBase64String(signature);
    }

    internal DKIMHashAlgorithm GetHashAlgorithmName()
    {
      // A missing a= resolves to SHA256, while missing c= halves resolve to simple in the two
      // getters below.
      return HashAlgorithmName ?? DKIMHashAlgorithm.SHA256;
    }

    internal CanonicalizationType GetBodyCanonicalization()
    {
      return BodyCanonicalization ?? CanonicalizationType.Simple;
    }

    internal CanonicalizationType GetHeaderCanonicalization()
    {
      return HeaderCanonicalization ?? CanonicalizationType.Simple;
    }

    internal string Render()
    {
      var list = new NameValueList();
      list.QuoteCharacter = "";
      list["v"] = Version;
      AddHashAlgorithm(list);
      list["s"] = Selector;
      list["d"] = Domain;
      AddCanicalization(list);
      // q= is always dns/txt, matching the TXT lookup that DnsPublicKeyService performs.
      list["q"] = "dns/txt";
      list["h"] = string.Join(":", HeaderList.ToArray());
      AddLength(list);
      list["bh"] = Convert.ToBase64String(BodyHash);
      list["b"] = SignatureTag;

      var sb = new StringBuilder();
      list.Render(sb);
      return sb.ToString();
    }

    private void AddHashAlgorithm(NameValueList list)
    {
      if (HashAlgorithmName != null)
      {
        list["a"] = HashAlgorithmName.Name;
      }
    }

    private void AddLength(NameValueList list)
    {
      if (Length != null)
      {
        list["l"] = Length.ToString();
      }
    }

    private void AddCanicalization(NameValueList list)
    {
      if (BodyCanonicalization == null && HeaderCanonicalization == null)
      {
        return;
      }

      // With only the header half set, c= holds a single name, which the parser reads back as
      // header-only; otherwise, for example, Relaxed and Simple render as c=relaxed/simple.
      if (BodyCanonicalization == null)
      {
        list["c"] = HeaderCanonicalization.Name;
        return;
      }

      list["c"] = HeaderCanonicalization.Name + "/" + BodyCanonicalization.Name;
    }

    public bool IsValid()
    {
      return IsValid(false);
    }

    /// <summary>
    /// alreadySigned picks which extra check runs: b= must be present when verifying, and v= when
    /// signing.
    /// </summary>
    public bool IsValid(bool alreadySigned)
    {
      var errors = GetErrors(alreadySigned);
      return errors.Count == 0;
    }

    public List<string> GetErrors(bool alreadySigned)
    {
      var errors = new List<string>();

      // This matches AddCanicalization, which can write c= only when a header half is present.
      if (HeaderCanonicalization == null && BodyCanonicalization != null)
      {
        errors.Add("You can't specify body canonicalization without also specifying header canonicalization");
      }
      if (string.IsNullOrEmpty(Domain))
      {
        errors.Add("Domain can not be empty (d=)");
      }
      if (string.IsNullOrEmpty(Selector))
      {
        errors.Add("Selector can not be empty (s=)");
      }
      // HeaderList must not be null here, because Count is read without a check.
      if (HeaderList.Count == 0)
      {
        errors.Add("HeaderList can not be empty (h=)");
      }
      // A null algorithm or canonicalization passes these checks through the getters' defaults;
      // only names that compare unequal to the listed constants fail.
      if (!_validHashAlgorithms.Contains(GetHashAlgorithmName()))
      {
        errors.Add("Unsupported hash algorithm name used (a=)");
      }
      if (!_validCanonicalizations.Contains(GetHeaderCanonicalization()))
      {
        errors.Add("Unsupported header canonicalization name used (c=)");
      }
      if (!_validCanonicalizations.Contains(GetBodyCanonicalization()))
      {
        errors.Add("Unsupported body canonicalization name used (c=)");
      }

      if (alreadySigned)
      {
        if (string.IsNullOrEmpty(SignatureTag))
        {
          errors.Add("Signature is empty (b=)");
        }
      }
      else
      {
        if (string.IsNullOrEmpty(Version))
        {
          errors.Add("Version can not be empty (v=)");
        }
      }

      return errors;
    }

    internal void ThrowOnError(bool alreadySigned)
    {
      var errors = GetErrors(alreadySigned);
      if (errors.Count == 0)
      {
        return;
      }

      // All messages are joined with newlines into one exception, so the caller sees every problem
      // at once.
      throw new Exception(string.Join("\n", errors.ToArray()));
    }
  }
}
