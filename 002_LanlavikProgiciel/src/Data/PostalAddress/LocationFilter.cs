using System;
using Lanlavik;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Progiciel.Data.PostalAddress
{
    /// <summary>
    /// Filtre de localisation
    /// </summary>
    public class LocationFilter
    {
        /// <summary>
        /// Every field starts as null; a consumer of the filter decides how null criteria are
        /// treated.
        /// </summary>
        private string _cityId;
        private string _city;
        private string _cityCode;
        private string _regionLevel2;
        private string _regionLevel2Code;
        private string _regionLevel1;
        private string _regionLevel1Code;
        private string _postalCode;
        private string _countryCodeISO;
        private Object _customFilter;

        /// <summary>
        /// Identifiant de la ville
        /// </summary>
        public string CityId
        {
            get { return _cityId; }
            set { _cityId = value; }
        }

        /// <summary>
        /// Code et libelle de la ville
        /// </summary>
        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        /// <summary>
        /// Code de la Ville
        /// </summary>
        public string CityCode
        {
            get { return _cityCode; }
            set { _cityCode = value; }
        }

        /// <summary>
        /// Code et libelle de la région de deuxième niveau
        /// </summary>
        public string RegionLevel2
        {
            get { return _regionLevel2; }
            set { _regionLevel2 = value; }
        }

        /// <summary>
        /// Code de la région de deuxième niveau
        /// </summary>
        public string RegionLevel2Code
        {
            get { return _regionLevel2Code; }
            set { _regionLevel2Code = value; }
        }

        /// <summary>
        /// Code et libelle de la région de premier niveau
        /// </summary>
        public string RegionLevel1
        {
            get { return _regionLevel1; }
            set { _regionLevel1 = value; }
        }

        /// <summary>
        /// Code de la région de premier niveau
        /// </summary>
        public string RegionLevel1Code
        {
            get { return _regionLevel1Code; }
            set { _regionLevel1Code = value; }
        }

        /// <summary>
        /// Code de la Ville + Code Postale
        /// </summary>
        public string PostalCode
        {
            get { return _postalCode; }
            set { _postalCode = value; }
        }

        /// <summary>
        /// Code ISO du pays
        /// </summary>
        public string CountryCodeISO
        {
            get { return _countryCodeISO; }
            set { _countryCodeISO = value; }
        }

        /// <summary>
        /// Propriété pouvant permettre un typage lors de l'implémentation du filtre
        /// </summary>
        /// <remarks>
        /// NB : Utilisée pour certains filtres qui peuvent être complexés
        /// </remarks>
        public Object CustomFilter
        {
            get { return _customFilter; }
            set { _customFilter = value; }
        }
    }
}
