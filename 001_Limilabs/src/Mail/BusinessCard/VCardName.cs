/*
 * Holds a vCard person name and maps it to and from the ordered value parameters of a PdiHeader,
 * with the last name first and then the first name.
 */
using System;
using Limilabs.Infrastructure;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.BusinessCard
{
    [Serializable]
    public class VCardName
    {
        public String FirstName { get; set; }
        public String LastName { get; set; }

        public VCardName()
        {
        }

        public VCardName(string firstName, string lastName)
        {
            FirstName = firstName;
            LastName = lastName;
        }

        internal static VCardName Parse(PdiHeader header)
        {
            if (header == null)
                return null;

            var result = new VCardName();

            var parts = header.ValueParameters.ConvertAll(x => x.Key);

            // Position 0 is the last name and position 1 the first name; SafeGet is used so
            // headers with fewer than two parts are handled.
            result.LastName = parts.SafeGet(0);
            result.FirstName = parts.SafeGet(1);

            return result;
        }

        internal void Render(PdiHeader header)
        {
            // The order must match Parse, with the last name first.
            header.ValueParameters.Add(new KeyValues(LastName));
            header.ValueParameters.Add(new KeyValues(FirstName));
        }
    }
}
