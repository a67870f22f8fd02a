using Lanlavik;
using Lanlavik.Data;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.PostalAddress
{
    /// <summary>
    /// Region niveau 2.
    /// </summary>
    [DataContract]
    public class RegionLevel2
    {
        private string _code;
        private string _name;
        private string _regionLevel1Code;
        private string _countryCodeIso;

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
        /// Code de la région niveau 1 de la région niveau 2.
        /// </summary>
        [DataMember]
        public string RegionLevel1Code
        {
            get { return _regionLevel1Code; }
            set { _regionLevel1Code = value; }
        }

        /// <summary>
        /// Code ISO du pays.
        /// </summary>
        [DataMember]
        public string CountryCodeIso
        {
            get { return _countryCodeIso; }
            set { _countryCodeIso = value; }
        }
    }
}
