using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Lanlavik.Security.Cryptography
{
    /// <summary>Les magasins de certificats connus.</summary>
    public static class CertificateStoreLocationHelper
    {
        /// <summary>Chaque magasin standard, de l'utilisateur puis de la machine.</summary>
        public static IEnumerable<CertificateStoreLocation> GetAllStore
        {
            get
            {
                foreach (StoreLocation location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
                {
                    foreach (StoreName name in Enum.GetValues(typeof(StoreName)))
                    {
                        yield return new CertificateStoreLocation { Name = name, Location = location };
                    }
                }
            }
        }
    }

    /// <summary>Contrôles et copie des identités de certificats.</summary>
    public static class CertificateIdentityHelper
    {
        /// <summary>
        /// L'identité désigne un certificat précis : émetteur, numéro de série et empreinte, plus son lieu de stockage.
        /// </summary>
        public static bool Control(CertificateIdentity identity, ref string missingValue)
        {
            if (identity == null) { missingValue = "Identity"; return false; }
            if (string.IsNullOrEmpty(identity.Issuer)) { missingValue = "Issuer"; return false; }
            if (string.IsNullOrEmpty(identity.SerialNumber)) { missingValue = "SerialNumber"; return false; }
            if (string.IsNullOrEmpty(identity.Thumbprint)) { missingValue = "Thumbprint"; return false; }
            return ControlMask(identity, ref missingValue);
        }

        /// <summary>L'identité dit où chercher : le chemin d'un fichier ou un magasin.</summary>
        public static bool ControlMask(CertificateIdentity identity, ref string missingValue)
        {
            if (identity == null) { missingValue = "Identity"; return false; }
            if (identity.TypeStore == CertificateTypeStore.File && string.IsNullOrEmpty(identity.CertificateFilePath))
            {
                missingValue = "CertificateFilePath";
                return false;
            }
            if (identity.TypeStore == CertificateTypeStore.CertificateStore && identity.StoreLocation == null)
            {
                missingValue = "StoreLocation";
                return false;
            }
            return true;
        }

        public static CertificateIdentity Clone(CertificateIdentity identity)
        {
            if (identity == null) { return null; }
            return new CertificateIdentity
            {
                Issuer = identity.Issuer,
                SerialNumber = identity.SerialNumber,
                MachineName = identity.MachineName,
                Thumbprint = identity.Thumbprint,
                TypeStore = identity.TypeStore,
                StoreLocation = identity.StoreLocation,
                CertificateFilePath = identity.CertificateFilePath,
                CertificateFilePassword = identity.CertificateFilePassword?.Copy(),
            };
        }
    }

    /// <summary>Lecture des extensions X509 d'un certificat.</summary>
    public static class CertificateExtensionHelper
    {
        /// <summary>Les usages de la clef ; un certificat sans extension d'usage les permet tous.</summary>
        public static X509KeyUsageFlags GetRoles(X509Certificate2 certificate)
        {
            foreach (X509Extension extension in certificate.Extensions)
            {
                if (extension is X509KeyUsageExtension keyUsage)
                {
                    return keyUsage.KeyUsages;
                }
            }
            var all = X509KeyUsageFlags.None;
            foreach (X509KeyUsageFlags flag in Enum.GetValues(typeof(X509KeyUsageFlags)))
            {
                all |= flag;
            }
            return all;
        }

        public static string GetSubjectKeyIdentifier(X509Certificate2 certificate)
        {
            foreach (X509Extension extension in certificate.Extensions)
            {
                if (extension is X509SubjectKeyIdentifierExtension ski)
                {
                    return ski.SubjectKeyIdentifier;
                }
            }
            return string.Empty;
        }
    }

    /// <summary>Erreur de certificat ou de signature ; l'id est celui du texte dans les ressources du framework.</summary>
    [Serializable]
    public class CertificateException : Exception
    {
        public CertificateException(string id)
            : base(GetMessage(id))
        {
        }

        public CertificateException(string id, Exception innerException)
            : base(GetMessage(id), innerException)
        {
        }

        protected CertificateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>Le fichier en cours de traitement quand l'erreur est arrivée.</summary>
        public string CurrentFilePath { get; set; }

        public static string GetMessage(string id, params object[] args)
        {
            return FrameworkResources.Instance.GetString(id, args);
        }
    }

    /// <summary>Ce qu'il faut pour créer un certificat auto-signé.</summary>
    public class CertificateGeneratorContext
    {
        /// <summary>Mot de passe du PFX produit.</summary>
        public string Password { get; set; }
    }
}
