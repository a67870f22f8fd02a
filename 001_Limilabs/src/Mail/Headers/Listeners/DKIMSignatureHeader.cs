/*
 * Exposes the DKIM-Signature header as a DKIMSignatureInfo. Parsing reads the first value through
 * DKIMHeaderParser, and rendering writes DKIMInfo.Render back.
 */
using System.Collections.Generic;
using Limilabs.Mail.DKIM;

namespace Limilabs.Mail.Headers.Listeners
{
  [System.Serializable]
  [System.Diagnostics.DebuggerDisplay("")]
  class DKIMSignatureHeader : BaseHeader
  {
    public DKIMSignatureHeader()
      : base("DKIM-Signature")
    {
    }

    private DKIMSignatureInfo _dkimInfo;

    public DKIMSignatureInfo DKIMInfo
    {
      get { return _dkimInfo; }
      set
      {
        _dkimInfo = value;
        // Assigning through the property marks the header dirty, while ParseHeaderValue writes the
        // field directly and does not set IsDirty itself.
        IsDirty = true;
      }
    }

    public override bool IsEmpty
    {
      get { return DKIMInfo == null; }
    }

    public override void ParseHeaderValue(List<string> headers)
    {
      base.ParseHeaderValue(headers);

      if (headers.Count == 0)
      {
        _dkimInfo = null;
        return;
      }

      // Only the first value is parsed; further DKIM-Signature values are ignored.
      _dkimInfo = new DKIMHeaderParser().Parse(headers[0]);
    }

    public override List<string> GetHeaderValue()
    {
      // DKIMInfo must be non-null here; IsEmpty reports the null case.
      return new List<string> {DKIMInfo.Render()};
    }
  }
}
