/*
 * Named constants for DKIM canonicalization modes; DKIMHeaderParser also creates instances
 * straight from the c= tag text through the internal constructor.
 */
using System;

namespace Limilabs.Mail.DKIM
{
  [Serializable]
  public class CanonicalizationType : BasicConstant
  {
    internal CanonicalizationType(string name) : base(name)
    {
    }

    public static CanonicalizationType Simple = new CanonicalizationType("simple");
    public static CanonicalizationType Relaxed = new CanonicalizationType("relaxed");
    public static CanonicalizationType Nowsp = new CanonicalizationType("nowsp");
  }
}
