/*
 * Holds one phone entry of a vCard: the number, its value type, a preference and a list of types.
 * Parse builds an entry from a PdiHeader. It takes the types from VCardType.ExtractFrom, the
 * preference from VCardPreference and the VALUE parameter, which defaults to "text". Render writes
 * the same fields back to a header as key parameters plus the raw value. AsText and AsUri are the
 * only public ways to set Phone, and each one also fixes Value.
 */
using System;
using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.BusinessCard
{
    /// <summary>
    /// vCard 3.0 TEL
    /// </summary>
    [Serializable]
    public class VCardPhone
    {
        /// <summary>
        /// Used mostly for sorting
        /// </summary>
        public int Preference { get; set; }
        
        public List<VCardType> Types { get; set; }

        /// <summary>
        /// Value type ("text" or "uri"). Set by AsText() or AsUri() methods.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Actual phone number
        /// </summary>
        public string Phone { get; private set;}

        public VCardPhone()
        {
            // Types starts as an empty list, so the Mark methods and Render can add to it or count
            // it straight after construction.
            Types = new List<VCardType>();
        }


        /// <summary>
        /// You should use AsText() or AsUri() methods
        /// </summary>
        /// <param name="phone">Sets Value = "text". Can be AsUri() method.</param>
        public VCardPhone(string phone)
        :this()
        {
            // Going through AsText also sets Value to "text".
            AsText(phone);
        }


        public void AsUri(string phone)
        {            
            Value = "uri";
            Phone = phone;
        }

        public void AsText(string phone)
        {
            Value = "text";
            Phone = phone;    
        }

        public void MarkWork()
        {
            // Removing before adding keeps a single WORK entry however often this is called, and
            // that entry ends up last in the list; the other Mark methods follow the same pattern.
            Types.RemoveAll(x => x == VCardType.Work);
            Types.Add(VCardType.Work);
        }

        public void MarkHome()
        {
            Types.RemoveAll(x => x == VCardType.Home);
            Types.Add(VCardType.Home);
        }

        public void MarkFax()
        {
            Types.RemoveAll(x => x == VCardType.Fax);
            Types.Add(VCardType.Fax);
        }

        public void MarkVoice()
        {
            Types.RemoveAll(x => x == VCardType.Voice);
            Types.Add(VCardType.Voice);
        }

        internal static VCardPhone Parse(PdiHeader header)
        {
            var result = new VCardPhone();
            result.Types.AddRange( VCardType.ExtractFrom(header) );
            // A header without a usable PREF leaves whatever VCardPreference reports; Render only
            // writes PREF back when the value is above zero.
            result.Preference = new VCardPreference(header).Value;
            result.Phone = header.Value;
            // A header with no VALUE parameter is treated as text, matching what the string
            // constructor sets.
            result.Value = header.GetKeyParameter("VALUE") ?? "text";
            return result;
        }

        internal void Render(PdiHeader header)
        {
            // A zero or negative preference writes no PREF parameter, so a newly built entry
            // renders without one.
            if (Preference > 0)
            {
                header.KeyParameters.Add(new KeyValues("PREF", Preference.ToString()));
            }

            if (Types.Count > 0)
            {
                // All type names go into one TYPE parameter in list order. For example, after
                // MarkHome and then MarkVoice the names are HOME then VOICE.
                header.KeyParameters.Add(new KeyValues("TYPE", Types.ConvertAll(x => x.Name)));                
            }
            
            // Unlike PREF and TYPE, VALUE is written without any condition.
            header.KeyParameters.Add(new KeyValues("VALUE", Value));

            header.RawValue = Phone;
        }
    }
}
