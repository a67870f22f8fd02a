using System;
using System.Collections.Generic;
using Limilabs.Mail.PDI;

namespace Limilabs.Mail.BusinessCard
{
    /// <summary>
    /// Defines name of company and a list of business units (for example, Admin, European Sales or financial department) of the organization
    /// </summary>
    [Serializable]
    public class VCardOrganization
    {
        /// <summary>
        /// Name of the organization
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// List of business units (for example, Admin, European Sales or financial department) of the organization which represented card referred to
        /// </summary>
        public List<String> Units { get; private set; }

        public VCardOrganization()
        {
            Units = new List<string>();
        }

        /// <param name="name">Name of the organization</param>
        public VCardOrganization(string name) : this()
        {
            Name = name;
        }

        internal static VCardOrganization Parse(PdiHeader header)
        {
            if (header == null)
                return null;

            var result = new VCardOrganization();

            // The first component is the organization name and every later one is a unit, kept in
            // header order.
            var parts = header.ValueParameters.ConvertAll(x => x.Key);

            // With no components, Name stays null and Units stays empty.
            for (int i = 0; i < parts.Count; i++)
            {
                if (i == 0)
                    result.Name = parts[i];
                else
                    result.Units.Add(parts[i]);
            }

            return result;
        }

        internal void Render(PdiHeader header)
        {
            // Name is always written first, even when null, so the units keep their positions
            // after a round trip.
            header.ValueParameters.Add(new KeyValues(Name));

            foreach (var item in Units)
            {
                header.ValueParameters.Add(new KeyValues(item));
            }
        }
    }
}
