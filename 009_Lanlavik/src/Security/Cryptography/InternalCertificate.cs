using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace Lanlavik.Security.Cryptography
{
    /// <summary>Outils internes aux certificats : création d'un PFX auto-signé (Bouncy Castle) et mots de passe.</summary>
    internal static class InternalCertificate
    {
        /// <summary>
        /// Crée un certificat auto-signé RSA 2048 bits pour signer (CN = l'utilisateur courant, valable un an) et
        /// le rend en PFX protégé par le mot de passe du contexte.
        /// </summary>
        internal static byte[] CreateSelfSignCertificatePfxByITextSharp(CertificateGeneratorContext contextGeneration)
        {
            Requires.NotNull(contextGeneration, nameof(contextGeneration));
            var random = new SecureRandom();
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair keyPair;
            do
            {
                keyPair = keyGenerator.GenerateKeyPair();
            }
            while (!HasFullLengthParameters((RsaPrivateCrtKeyParameters)keyPair.Private));

            var name = new X509Name("CN=" + Environment.UserName);
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(new BigInteger(64, random).Add(BigInteger.One));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(keyPair.Public);
            generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyCertSign));
            generator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifierStructure(keyPair.Public));
            Org.BouncyCastle.X509.X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WithRSA", keyPair.Private, random));

            var store = new Pkcs12StoreBuilder().Build();
            var certificateEntry = new X509CertificateEntry(certificate);
            store.SetKeyEntry("key", new AsymmetricKeyEntry(keyPair.Private), new[] { certificateEntry });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, (contextGeneration.Password ?? string.Empty).ToCharArray(), random);
                return pfx.ToArray();
            }
        }

        /// <summary>
        /// Mono exporte mal en PFX une clef dont un paramètre privé commence par un octet nul (la clef est perdue à la
        /// relecture) : une telle clef est tirée à nouveau.
        /// </summary>
        private static bool HasFullLengthParameters(RsaPrivateCrtKeyParameters key)
        {
            int size = key.Modulus.BitLength;
            return key.Exponent.BitLength > size - 8 && key.P.BitLength > size / 2 - 8 && key.Q.BitLength > size / 2 - 8
                && key.DP.BitLength > size / 2 - 8 && key.DQ.BitLength > size / 2 - 8 && key.QInv.BitLength > size / 2 - 8;
        }

        /// <summary>Le texte d'un mot de passe protégé (<c>null</c> pour <c>null</c>).</summary>
        internal static string CreateString(SecureString password)
        {
            if (password == null) { return null; }
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(password);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }

    /// <summary>Contrôles communs aux fournisseurs de signatures.</summary>
    internal static class DigitalSignatureFrameworkProvideHelper
    {
        /// <summary>Le certificat est dans ses dates et sa clef peut signer.</summary>
        internal static bool VerifyCertificate(X509Certificate2 certificate)
        {
            DateTime now = DateTime.Now;
            return certificate.NotBefore < now && now < certificate.NotAfter
                && (CertificateExtensionHelper.GetRoles(certificate) & X509KeyUsageFlags.DigitalSignature) == X509KeyUsageFlags.DigitalSignature;
        }
    }

    /// <summary>Algorithme de hachage d'une signature.</summary>
    public enum AlgorithmId
    {
        Sha1,
        Sha256,
        Sha384,
        Sha512,
    }

    /// <summary>Rendu visible d'une signature dans le document.</summary>
    public enum RenderSignature
    {
        /// <summary>Signature invisible.</summary>
        NoRender,
        /// <summary>L'image fournie seule.</summary>
        ImageRender,
        /// <summary>Le texte de la signature (nom, raison, lieu).</summary>
        VerifiedRender,
    }
}
