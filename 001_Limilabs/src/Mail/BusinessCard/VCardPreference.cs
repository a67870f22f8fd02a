using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.BusinessCard
{
  class VCardPreference
  {
    public int Value { get; private set; }

    public VCardPreference(PdiHeader header)
    {
      Value = 0;

      // A TYPE value of pref gives 1. A numeric PREF overrides that, and the later check
      // gives 1 for a PREF without a value. An unparsable PREF throws FormatException.
      List<VCardType> types = header.GetKeyParameters("TYPE").ConvertAll(x => new VCardType(x));

      if (types.Contains(VCardType.Pref))
        Value = 1;

      string pref = header.GetKeyParameter("PREF");
      if (pref != null)
        Value = int.Parse(pref);

      if (pref == null && header.HasKeyParameter("PREF"))
        Value = 1;
    }
  }
}
