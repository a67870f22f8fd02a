using System.Runtime.Serialization;
using System.Security;

namespace Lanlavik.Security.Cryptography
{
    /// <summary>Où et comment retrouver un certificat : magasin, fichier ou mémoire, plus ses critères.</summary>
    [DataContract]
    [KnownType(typeof(CertificateTypeStore))]
    [KnownType(typeof(CertificateStoreLocation))]
    public class CertificateIdentity
    {
        [DataMember(Name = "Issuer")]
        public string Issuer { get; set; }

        [DataMember(Name = "SerialNumber")]
        public string SerialNumber { get; set; }

        [DataMember(Name = "MachineName")]
        public string MachineName { get; set; }

        [DataMember(Name = "Thumbprint")]
        public string Thumbprint { get; set; }

        [DataMember(Name = "TypeStore")]
        public CertificateTypeStore TypeStore { get; set; }

        [DataMember(Name = "StoreLocation")]
        public CertificateStoreLocation StoreLocation { get; set; }

        [DataMember(Name = "FilePath")]
        public string CertificateFilePath { get; set; }

        /// <summary>Mot de passe du fichier (jamais sérialisé).</summary>
        public SecureString CertificateFilePassword { get; set; }
    }

    /// <summary>Type de stockage d'un certificat.</summary>
    [DataContract]
    public enum CertificateTypeStore
    {
        [EnumMember] Memory = 0,
        [EnumMember] File = 1,
        [EnumMember] CertificateStore = 2,
    }

    /// <summary>Un magasin de certificats Windows.</summary>
    [DataContract]
    public class CertificateStoreLocation
    {
        [DataMember(Name = "Name")]
        public System.Security.Cryptography.X509Certificates.StoreName Name { get; set; }

        [DataMember(Name = "Location")]
        public System.Security.Cryptography.X509Certificates.StoreLocation Location { get; set; }

        /// <summary>Le magasin a été lu tel quel (lecture seule).</summary>
        [DataMember(Name = "Froozen")]
        public bool Froozen { get; set; }
    }
}
