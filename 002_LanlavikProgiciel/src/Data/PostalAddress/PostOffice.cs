using Lanlavik;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.PostalAddress
{
    /// <summary>
    /// Bureau postal
    /// </summary>
    [DataContract]
    public class PostOffice
    {
        /// <summary>
        /// All fields are strings, so numbers and codes keep leading zeros and are stored exactly
        /// as given.
        /// </summary>
        private string _postOfficeNumber;
        private string _postOfficePostalCode;
        private string _postOfficePostalCodeCityId;
        private string _postOfficeCityId;
        private string _postOfficeCityCode;
        private string _postOfficeCity;
        private string _postOfficeCedex;

        /// <summary>
        /// Identifiant de la ville
        /// </summary>
        [DataMember]
        public string PostOfficeCityId
        {
            get { return _postOfficeCityId; }
            set { _postOfficeCityId = value; }
        }

        /// <summary>
        /// Identifiant de la ville et du code postal
        /// </summary>
        [DataMember]
        public string PostOfficePostalCodeCityId
        {
            get { return _postOfficePostalCodeCityId; }
            set { _postOfficePostalCodeCityId = value; }
        }

        /// <summary>
        /// Le numéro du bureau.
        /// </summary>
        [DataMember]
        public string PostOfficeNumber
        {
            get { return _postOfficeNumber; }
            set { _postOfficeNumber = value; }
        }

        /// <summary>
        /// Code postal du bureau
        /// </summary>
        [DataMember]
        public string PostOfficePostalCode
        {
            get { return _postOfficePostalCode; }
            set { _postOfficePostalCode = value; }
        }

        /// <summary>
        /// Code de la ville du bureau
        /// </summary>
        [DataMember]
        public string PostOfficeCityCode
        {
            get { return _postOfficeCityCode; }
            set { _postOfficeCityCode = value; }
        }

        /// <summary>
        /// Ville associé au bureau
        /// </summary>
        [DataMember]
        public string PostOfficeCity
        {
            get { return _postOfficeCity; }
            set { _postOfficeCity = value; }
        }

        /// <summary>
        /// Code cedex du bureau
        /// </summary>
        [DataMember]
        public string PostOfficeCedex
        {
            get { return _postOfficeCedex; }
            set { _postOfficeCedex = value; }
        }
    }
}
