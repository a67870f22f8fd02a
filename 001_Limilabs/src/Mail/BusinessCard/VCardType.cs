/*
 * Named constants for vCard TYPE parameters, built on BasicConstant. ExtractFrom collects the
 * types a header declares, both as bare parameters such as WORK and as values of a TYPE parameter.
 */
using System;
using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.BusinessCard
{
   /// <summary>
   /// Preferred modes of communication or a syntactical clue to the location of the property within a directory
   /// </summary>
   [Serializable]
   public class VCardType : BasicConstant
   {           
       internal VCardType(string name) : base(name){}
      

       public static VCardType Home = new VCardType("HOME");
       public static VCardType Work = new VCardType("WORK");
       public static VCardType Voice = new VCardType("VOICE");
       public static VCardType Fax = new VCardType("FAX");
       public static VCardType Pref = new VCardType("PREF");
       public static VCardType Internet = new VCardType("INTERNET");

       internal static List<VCardType> ExtractFrom(PdiHeader header)
       {
           var result = new List<VCardType>();

           // Bare parameters are checked in a fixed order, WORK, HOME, VOICE, INTERNET and then
           // FAX, so the result list follows this order and not the header's own order.
           if (header.HasKeyParameter("WORK"))
           {
               result.Add(Work);
           }
           if (header.HasKeyParameter("HOME"))
           {
               result.Add(Home);
           }
           if (header.HasKeyParameter("VOICE"))
           {
               result.Add(Voice);
           }
           if (header.HasKeyParameter("INTERNET"))
           {
               result.Add(Internet);
           }
           if (header.HasKeyParameter("FAX"))
           {
               result.Add(Fax);
           }

           // Each TYPE value becomes a new instance. A header with both a bare WORK and TYPE=WORK
           // therefore adds two entries for the same name.
           result.AddRange(header.GetKeyParameters("TYPE").ConvertAll(x => new VCardType(x)));

           // Entries equal to Pref are dropped; VCardPhone.Parse reads the preference separately
           // through VCardPreference.
           result.RemoveAll(x => x == Pref);

           return result;
       }
   }
}
