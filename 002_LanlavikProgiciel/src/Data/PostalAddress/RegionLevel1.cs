using Lanlavik;
using Lanlavik.Data;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.PostalAddress
{
    /// <summary>
    /// Region niveau 1.
    /// </summary>
    [DataContract]
    public class RegionLevel1
    {
        private string _code;
        private string _name;
        private string _countryCodeISO;

        /// <summary>
        /// Code libellé de la région.
        /// </summary>
        [DataMember]
        [Key]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        /// <summary>
        /// Nom de la région.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Code pays.
        /// </summary>
        /// <remarks>
        /// Nomenclature : ISO
        /// </remarks>
        [DataMember]
        public string CountryCodeISO
        {
            get { return _countryCodeISO; }
            set { _countryCodeISO = value; }
        }
    }
}
