/*
 * Holds one postal address of a vCard and converts it to and from an ADR header. The seven
 * components travel as positional value parameters and the types as a TYPE key parameter. Parse
 * and Render rely on the same component order, so the two must change together.
 */
using System;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.BusinessCard
{
  [Serializable]
  public class VCardAddress
  {
    #region Constructs

    public VCardAddress()
    {
      Types = new List<VCardType>();
    }
    
    public VCardAddress(
      string postOfficeBox,
      string apartmentNumber,
      string street, string city,
      string region, string postalCode, string country)
      : this()
    {
      PostOfficeBox = postOfficeBox;
      ApartmentNumber = apartmentNumber;
      Street = street;
      City = city;
      Region = region;
      PostalCode = postalCode;
      Country = country;
    }

    #endregion

    #region Properties

    public List<VCardType> Types { get; private set; }
    public string PostOfficeBox { get; set; }
    public string ApartmentNumber { get; set; }
    public string Street { get; set; }
    public string City { get; set; }
    public string Region { get; set; }
    public string PostalCode { get; set; }
    public string Country { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Removing before adding keeps at most one Work entry and moves it to the end, so [Work, Home]
    /// becomes [Home, Work].
    /// </summary>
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

    #endregion

    internal static VCardAddress Parse(PdiHeader header)
    {
      // A null header yields a null address rather than an empty one.
      if (header == null)
        return null;

      var adr = new VCardAddress();
      adr.Types.AddRange(VCardType.ExtractFrom(header));

      // Only each value parameter's Key is read; position 0 is the post office box and position 6
      // the country.
      List<string> values = header.ValueParameters.ConvertAll(x => x.Key);
      adr.PostOfficeBox = values.SafeGet(0);
      adr.ApartmentNumber = values.SafeGet(1);
      adr.Street = values.SafeGet(2);
      adr.City = values.SafeGet(3);
      adr.Region = values.SafeGet(4);
      adr.PostalCode = values.SafeGet(5);
      adr.Country = values.SafeGet(6);

      return adr;
    }

    internal void Render(PdiHeader header)
    {
      // TYPE is written only when at least one type is set, so an untyped address renders with no
      // TYPE parameter.
      if (Types.Count > 0)
        header.KeyParameters.Add(new KeyValues("TYPE", Types.ConvertAll(x => x.Name)));

      // https://tools.ietf.org/html/rfc6350#section-6.3.2
      header.ValueParameters.Add(new KeyValues(PostOfficeBox));
      header.ValueParameters.Add(new KeyValues(ApartmentNumber));
      header.ValueParameters.Add(new KeyValues(Street));
      header.ValueParameters.Add(new KeyValues(City));
      header.ValueParameters.Add(new KeyValues(Region));
      header.ValueParameters.Add(new KeyValues(PostalCode));
      header.ValueParameters.Add(new KeyValues(Country));
    }
  }
}
