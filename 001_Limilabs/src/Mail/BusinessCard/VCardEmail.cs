/*
 * Holds one email entry of a vCard, with its types and a numeric preference, and maps it to and
 * from an EMAIL header.
 */
using System;
using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.BusinessCard
{
  /// <summary>
  /// VCard Email
  /// </summary>
  [Serializable]
  public class VCardEmail
  {
    #region Constructor

    public VCardEmail()
    {
      Types = new List<VCardType>();
    }

    public VCardEmail(string value)
      : this()
    {
      Value = value;
    }

    #endregion

    #region Properties

    public int Preference { get; set; }
    public List<VCardType> Types { get; set; }
    public string Value { get; set; }

    #endregion

    #region Methods

    public void MarkWork()
    {
      Types.RemoveAll(x => x == VCardType.Work);
      Types.Add(VCardType.Work);
    }

    public void MarkHome()
    {
      Types.RemoveAll(x => x == VCardType.Home);
      Types.Add(VCardType.Home);
    }

    /// <summary>
    /// 1 is the smallest positive preference, so VCard.Email treats this entry as most preferred,
    /// tying with any other entry at 1.
    /// </summary>
    public void MarkPreferred()
    {
      Preference = 1;
    }
    
    #endregion

    internal static VCardEmail Parse(PdiHeader header)
    {
      var email = new VCardEmail();

      email.Types.AddRange(VCardType.ExtractFrom(header));
      // VCardPreference turns TYPE=pref or a PREF parameter into a number; 0 means no preference
      // was given.
      email.Preference = new VCardPreference(header).Value;
      email.Value = header.Value; // EMAIL-PARAM = "TYPE" "=" EmailTypeParam *("," EmailTypeParam)
      
      return email;
    }

    internal void Render(PdiHeader header)
    {
      // A Preference of 0 or less writes no PREF, matching the 0 that Parse gives when none was
      // present.
      if (Preference > 0)
        header.KeyParameters.Add(new KeyValues("PREF", Preference.ToString()));

      if (Types.Count > 0)
        header.KeyParameters.Add(new KeyValues("TYPE", Types.ConvertAll(x => x.Name)));

      header.RawValue = Value;
    }
  }
}
