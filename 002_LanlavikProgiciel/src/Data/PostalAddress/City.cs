using Lanlavik;
using Lanlavik.Data;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.PostalAddress
{
    /// <summary>
    /// Ville
    /// </summary>
    [DataContract]
    public class City
    {
        /// <summary>
        /// All fields are plain strings with no validation; null and empty values are stored as
        /// given.
        /// </summary>
        private string _id;
        private string _code;
        private string _name;
        private string _postalCode;
        private string _regionLevel2Name;
        private string _regionLevel2Code;

        /// <summary>
        /// Identfiant de la ville.
        /// </summary>
        [DataMember]
        [Key]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Code de la ville.
        /// </summary>
        [DataMember]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        /// <summary>
        /// Libelle de la ville.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Code postal de la ville
        /// </summary>
        [DataMember]
        public string PostalCode
        {
            get { return _postalCode; }
            set { _postalCode = value; }
        }

        /// <summary>
        /// Libellé du code de la région de deuxième niveau.
        /// </summary>
        [DataMember]
        public string RegionLevel2Name
        {
            get { return _regionLevel2Name; }
            set { _regionLevel2Name = value; }
        }

        /// <summary>
        /// Code + libellé du code de la région de deuxième niveau.
        /// </summary>
        [DataMember]
        public string RegionLevel2Code
        {
            get { return _regionLevel2Code; }
            set { _regionLevel2Code = value; }
        }
    }
}
