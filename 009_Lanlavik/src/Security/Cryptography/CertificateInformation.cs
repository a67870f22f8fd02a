using System;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace Lanlavik.Security.Cryptography
{
    /// <summary>
    /// Ce qu'on sait d'un certificat : son identité (où le retrouver), l'instance chargée et ses propriétés utiles
    /// à la signature.
    /// </summary>
    [DataContract]
    [KnownType(typeof(CertificateIdentity))]
    public class CertificateInformation
    {
        public CertificateInformation(CertificateIdentity identity)
        {
            Identity = identity;
        }

        [DataMember(Name = "Identity")]
        public CertificateIdentity Identity { get; internal set; }

        /// <summary>Le certificat chargé (non sérialisé : il se recharge depuis l'identité).</summary>
        public X509Certificate2 CertificateInstance { get; set; }

        [DataMember(Name = "AsymAlgName")]
        public string AsymmetricAlgorithmName { get; internal set; }

        [DataMember(Name = "FriendlyName")]
        public string FriendlyName { get; internal set; }

        [DataMember(Name = "HasPrivateKey")]
        public bool HasPrivateKey { get; internal set; }

        /// <summary>Le certificat est dans ses dates de validité.</summary>
        [DataMember(Name = "IsValid")]
        public bool IsValid { get; internal set; }

        /// <summary>La chaîne de certification du certificat est valide.</summary>
        [DataMember(Name = "IsValidTreeAC")]
        public bool IsValidTreeAC { get; internal set; }

        [DataMember(Name = "Roles")]
        public X509KeyUsageFlags Roles { get; internal set; }

        [DataMember(Name = "NotValidBefore")]
        public DateTime NotValidBefore { get; internal set; }

        [DataMember(Name = "NotValidAfter")]
        public DateTime NotValidAfter { get; internal set; }

        [DataMember(Name = "Subject")]
        public string Subject { get; internal set; }

        [DataMember(Name = "SubjectKeyIdentifier")]
        public string SubjectKeyIdentifier { get; internal set; }
    }
}
