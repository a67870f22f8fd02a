/*
 * Country record for data-contract serialization: an ISO code marked as the key and a display
 * name, both plain strings set without validation.
 */
using Lanlavik;
using Lanlavik.Data;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.PostalAddress
{
    /// <summary>
    /// Code pays
    /// </summary>
    [DataContract]
    public class Country
    {
        /// <summary>
        /// Both fields stay null until their setters run.
        /// </summary>
        private string _codeISO;
        private string _name;

        /// <summary>
        /// Code ISO
        /// </summary>
        [DataMember]
        [Key]
        public string CodeISO
        {
            get { return _codeISO; }
            set { _codeISO = value; }
        }

        /// <summary>
        /// Nom du pays
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
