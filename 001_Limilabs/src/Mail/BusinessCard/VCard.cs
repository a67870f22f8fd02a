/*
 * Models a business card as RFC 6350 properties and converts it to and from a list of PdiHeader
 * entries through the RenderOn and ParseInternal overrides of BasePdiEntity. Phones, addresses and
 * emails live in three lists created by the constructor. The convenience getters (WorkPhone,
 * HomeFax, Email and the rest) filter those lists by VCardType and then pick one entry by
 * preference. Rendering requires Name and FullName, while parsing fills each property from the
 * headers found by name.
 */
using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.BusinessCard
{
  /// <summary>
  /// VCard https://tools.ietf.org/html/rfc6350
  /// </summary>
  [Serializable]
  public class VCard : BasePdiEntity
  {
    #region Constructor

    public VCard()
      : base("VCARD")
    {
      Emails = new List<VCardEmail>();
      Addresses = new List<VCardAddress>();
      Phones = new List<VCardPhone>();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Builds a new list on each call, and a phone typed both Work and Home appears both here and
    /// in HomePhones.
    /// </summary>
    internal List<VCardPhone> WorkPhones
    {
      get { return Phones.FindAll(x => x.Types.Contains(VCardType.Work)); }
    }

    internal List<VCardPhone> HomePhones
    {
      get { return Phones.FindAll(x => x.Types.Contains(VCardType.Home)); }
    }

    #endregion

    public string FullName { get; set; }
    public VCardName Name { get; set; }
    public VCardOrganization Organization { get; set; }
    public string Title { get; set; }
    public string Url { get; set; }

    public string WorkPhone
    {
      // A work phone with no other types, or marked Voice, counts as a voice number; fax-only entries
      // are left out.
      get { return GetPreferredValue(WorkPhones.FindAll(x => x.Types.Count == 1 || x.Types.Contains(VCardType.Voice))); }
    }

    public string WorkFax
    {
      get { return GetPreferredValue(WorkPhones.FindAll(x => x.Types.Contains(VCardType.Fax))); }
    }

    public string HomePhone
    {
      get { return GetPreferredValue(HomePhones.FindAll(x => x.Types.Count == 1 || x.Types.Contains(VCardType.Voice))); }
    }

    public string HomeFax
    {
      get { return GetPreferredValue(HomePhones.FindAll(x => x.Types.Contains(VCardType.Fax))); }
    }

    public VCardAddress WorkAddress
    {
      // Find returns the first address typed Work in list order, or null when there is none; any
      // later Work addresses are ignored.
      get { return Addresses.Find(x => x.Types.Contains(VCardType.Work)); }
    }

    public VCardAddress HomeAddress
    {
      get { return Addresses.Find(x => x.Types.Contains(VCardType.Home)); }
    }

    public string Email
    {
      // Uses the same lowest-positive-preference rule as the phone getters, over all emails
      // whatever their types.
      get { return GetPreferredValue(Emails); }
    }

    #region Lists

    public List<VCardAddress> Addresses { get; private set; }
    public List<VCardPhone> Phones { get; private set; }
    public List<VCardEmail> Emails { get; private set; }

    #endregion

    #region Method Overrides

    /// <summary>
    /// Headers are appended in a fixed order: VERSION, N, FN, optional ORG, TITLE, URL, then one
    /// EMAIL, ADR and TEL header per list entry, in list order.
    /// </summary>
    internal override void RenderOn(List<PdiHeader> headers)
    {
      headers.Add(new PdiHeader("VERSION", "4.0"));

      // N and FN are the properties the rendered card must carry, and a missing one throws a plain
      // Exception instead of skipping the header.
      if (Name == null)
        throw new Exception("VCard Name is required");

      if (FullName == null)
        throw new Exception("VCard FullName is required");

      var n = new PdiHeader("N");
      Name.Render(n);
      headers.Add(n);
      
      headers.Add(new PdiHeader("FN", FullName));

      // ORG is written only when Organization is set, while TITLE and URL below are added even
      // when their values are null.
      if (Organization != null)
      {
        var org = new PdiHeader("ORG");
        Organization.Render(org);
        headers.Add(org);
      }

      headers.Add(new PdiHeader("TITLE", Title));

      headers.Add(new PdiHeader("URL", Url));

      foreach (VCardEmail email in Emails)
      {
        var header = new PdiHeader("EMAIL");
        email.Render(header);
        headers.Add(header);
      }

      foreach (VCardAddress address in Addresses)
      {
        var header = new PdiHeader("ADR");
        address.Render(header);
        headers.Add(header);
      }

      foreach (VCardPhone phone in Phones)
      {
        var header = new PdiHeader("TEL");
        phone.Render(header);
        headers.Add(header);
      }
    }

    internal override void ParseInternal(List<PdiHeader> headers)
    {
      // Single-valued properties come from one lookup each, while TEL, ADR and EMAIL are read for
      // every matching header.
      var list = new PdiHeaderListWrapper(headers);

      FullName = list.GetValue("FN");
      Name = VCardName.Parse(list.GetHeader("N"));
      Organization = VCardOrganization.Parse(list.GetHeader("ORG"));
      Title = list.GetValue("TITLE");
      Url = list.GetValue("URL");
      
      // Parsed entries are appended to the lists, so parsing into a card that already holds
      // entries keeps the earlier ones alongside the new ones.
      foreach (PdiHeader header in list.GetHeaders("TEL"))
      {
        Phones.Add(VCardPhone.Parse(header));
      }

      foreach (PdiHeader header in list.GetHeaders("ADR"))
      {
        Addresses.Add(VCardAddress.Parse(header));
      }

      foreach (PdiHeader header in list.GetHeaders("EMAIL"))
      {
        Emails.Add(VCardEmail.Parse(header));
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// The lowest positive Preference wins. For example, preferences 0, 2 and 1 return the entry
    /// with 1. When no entry is positive, the first entry is returned, or null if the list is
    /// empty.
    /// </summary>
    static string GetPreferredValue(List<VCardPhone> phones)
    {
      // Entries with a Preference of 0 or below are excluded here and are reached only through the
      // fallback to the first list entry.
      var preferred = phones.FindAll(x => x.Preference > 0);
      // Sorting descending and then reversing puts the smallest preference first. Sort is not
      // stable, so among equal preferences the choice is not defined.
      preferred.Sort((x, y) => y.Preference.CompareTo(x.Preference));
      preferred.Reverse();

      VCardPhone preferredPhone = preferred.FirstOrDefault();

      if (preferredPhone != null)
        return preferredPhone.Phone;

      if (phones.Count == 0)
        return null;

      return phones[0].Phone;
    }

    /// <summary>
    /// Uses the same selection as the phone overload but returns Value. For emails with preferences
    /// 3, 0 and 2, the one with 2 wins; if all are 0, the first email is returned.
    /// </summary>
    static string GetPreferredValue(List<VCardEmail> emails)
    {
      var preferred = emails.FindAll(x => x.Preference > 0);
      preferred.Sort((x, y) => y.Preference.CompareTo(x.Preference));
      preferred.Reverse();

      VCardEmail preferredEmail = preferred.FirstOrDefault();

      if (preferredEmail != null)
        return preferredEmail.Value;

      if (emails.Count == 0)
        return null;

      return emails[0].Value;
    }

    #endregion
  }
}
