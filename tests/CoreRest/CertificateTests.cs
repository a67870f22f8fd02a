/*
 * Tests the round trip of self-signed certificates through PFX files in the temp folder: creating
 * a certificate, saving it under a password, loading it back, and picking certificates by
 * criteria. Secure turns a plain password into the SecureString the API takes. CreatePfx chains
 * creation, saving and reloading, and returns the first certificate it loads. Each test works on a
 * new GUID-named file and deletes it in its finally block.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Lanlavik.Security.Cryptography;
using Xunit;

namespace Backend.Tests.CoreRest
{
    [Collection("Certificates")]
    public class CertificateTests
    {
        /// <summary>
        /// Builds a new SecureString one character at a time; the tests call it again for every API
        /// call instead of sharing one instance.
        /// </summary>
        internal static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (char c in text)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        /// <summary>A self-signed certificate made by the program, saved to a PFX file, loaded from it.</summary>
        internal static CertificateInformation CreatePfx(string pfxPath, string password)
        {
            // The password set on the generator context is also the one used to save and reload
            // the file.
            CertificateInformation created = CertificateHelper.CreateSelfSignCertificate(new CertificateGeneratorContext { Password = password });
            CertificateHelper.SaveTo(created, pfxPath, Secure(password));
            // LoadCertificate returns a collection; index 0 relies on the file holding the
            // certificate that was just saved.
            return CertificateHelper.LoadCertificate(pfxPath, Secure(password))[0];
        }

        [Fact]
        public void SelfSignedCertificateIsSavedToPfxAndFoundAgain()
        {
            string pfx = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pfx");
            try
            {
                CertificateInformation created = CertificateHelper.CreateSelfSignCertificate(new CertificateGeneratorContext { Password = "secret-1" });
                Assert.True(created.HasPrivateKey);
                Assert.True(created.IsValid);
                // Roles is a flags value, so the digital-signature bit is tested with a mask;
                // other usage bits may also be set.
                Assert.True((created.Roles & X509KeyUsageFlags.DigitalSignature) != 0);
                CertificateHelper.SaveTo(created, pfx, Secure("secret-1"));

                // Points at the PFX file store and copies the issuer, serial number and thumbprint
                // from the created certificate as the search criteria.
                var identity = new CertificateIdentity
                {
                    TypeStore = CertificateTypeStore.File,
                    CertificateFilePath = pfx,
                    CertificateFilePassword = Secure("secret-1"),
                    Issuer = created.Identity.Issuer,
                    SerialNumber = created.Identity.SerialNumber,
                    Thumbprint = created.Identity.Thumbprint,
                };
                CertificateInformation found = CertificateInformationHelper.LoadCertificate(identity);

                // A matching thumbprint shows that the identity found the same certificate that
                // was saved.
                Assert.Equal(created.Identity.Thumbprint, found.CertificateInstance.Thumbprint);
                Assert.True(found.HasPrivateKey);
                // Exactly one loaded certificate is valid for signing.
                Assert.Single(CertificateHelper.SelectValidCertificates(CertificateHelper.LoadCertificate(pfx, Secure("secret-1")), X509KeyUsageFlags.DigitalSignature));
            }
            finally
            {
                File.Delete(pfx);
            }
        }

        [Fact]
        public void SaveToPfxRefusesAShortPasswordAndWrongCriteriaFindNothing()
        {
            string pfx = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pfx");
            try
            {
                CertificateInformation loaded = CreatePfx(pfx, "secret-2");
                // A three-character password makes SaveTo throw ArgumentNullException, and the
                // next line checks that no file was written.
                Assert.Throws<ArgumentNullException>(() => CertificateHelper.SaveTo(loaded, pfx + "2", Secure("abc")));
                Assert.False(File.Exists(pfx + "2"));

                var all = CertificateHelper.LoadCertificate(pfx, Secure("secret-2"));
                // "00" matches no thumbprint, and LocateCertificate then throws
                // CertificateException rather than returning nothing.
                Assert.Throws<CertificateException>(() => CertificateHelper.LocateCertificate(all, X509FindType.FindByThumbprint, "00"));
                // Key encipherment is not among the roles checked on this certificate, so
                // selecting by it gives an empty result.
                Assert.Empty(CertificateHelper.SelectValidCertificates(all, X509KeyUsageFlags.KeyEncipherment));
            }
            finally
            {
                File.Delete(pfx);
            }
        }

        [Fact]
        public void AFailedSaveOfACollectionKeepsTheExistingFile()
        {
            string pfx = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pfx");
            try
            {
                // Holds one real certificate and one built from an empty identity, which the save
                // cannot handle.
                var certificates = new CertificateInformationCollection { CreatePfx(pfx, "secret-3"), new CertificateInformation(new CertificateIdentity()) };
                byte[] before = File.ReadAllBytes(pfx);
                Assert.Throws<CertificateException>(() => CertificateHelper.SaveTo(certificates, pfx, Secure("secret-3")));
                // The file still has its earlier bytes after the failed save.
                Assert.Equal(before, File.ReadAllBytes(pfx));
            }
            finally
            {
                File.Delete(pfx);
            }
        }
    }
}
