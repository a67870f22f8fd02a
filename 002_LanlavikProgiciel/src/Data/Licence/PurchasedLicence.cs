using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.IO;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Objet passé aux appels web
    /// </summary>
    [DataContract]
    public class PurchasedLicence
    {
        /// <summary>
            /// Licence qui est a ecrit dans la base
            /// </summary>
        [DataMember]
        public InstalledLicence Licence { get; set; }

        /// <summary>
        /// flux binaire de la licence
        /// </summary>
        [DataMember]
        public Stream BinaryLicence { get; set; }
    }
}
