/*
 * Signs a generated two-page PDF with a PFX certificate through the PDF digital signature manager,
 * then reads the signature back. It also checks that signing a non-PDF file, or a content without
 * a reason, throws and leaves the file untouched. WritePdf produces the input with iTextSharp, and
 * the certificates come from CertificateTests.CreatePfx. Each test works in its own temporary
 * folder, which is removed in finally.
 */
using System;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Lanlavik.IO;
using Lanlavik.Security.Cryptography;
using Lanlavik.Security.Cryptography.Providers;
using Xunit;

namespace Backend.Tests.CoreRest
{
    /// <summary>
    /// Shares the Certificates collection, so these tests never run in parallel with the others of
    /// that collection.
    /// </summary>
    [Collection("Certificates")]
    public class PdfSignatureTests
    {
        private static void WritePdf(string path, int pages)
        {
            using (var file = new FileStream(path, FileMode.Create))
            {
                var document = new Document(PageSize.A4);
                // GetInstance binds a writer to the document and the file, and must come before
                // Open so the added pages have a writer to go to.
                PdfWriter.GetInstance(document, file);
                document.Open();
                for (int i = 0; i < pages; i++)
                {
                    // A new page is started only between pages, so two passes give exactly two
                    // pages; Close writes the file before the stream is disposed.
                    if (i > 0) { document.NewPage(); }
                    document.Add(new Paragraph("Page " + (i + 1)));
                }
                document.Close();
            }
        }

        [Fact]
        public void PdfIsSignedWithAPfxCertificateAndTheSignatureIsReadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string pdf = Path.Combine(dir, "doc.pdf");
                WritePdf(pdf, 2);
                CertificateInformation certificate = CertificateTests.CreatePfx(Path.Combine(dir, "signer.pfx"), "secret-3");
                var manager = DigitalSignatureManager.CreateInstanceForPdf;
                // A freshly written PDF reports no signature, so the later IsSigned comes from
                // Sign.
                Assert.False(manager.GetFileDescriptions(pdf).IsSigned);

                // PageNumber 9 exceeds the two pages, yet the test expects signing to succeed and
                // the page count to stay 2.
                manager.Sign(pdf, new DigitalSignatureContext
                {
                    CertificateInformation = certificate,
                    DigitalSignatureContent = new DigitalSignatureContent { Reason = "Approved", Applicant = "Lyon", AlgorithmId = AlgorithmId.Sha256, Render = RenderSignature.VerifiedRender, PageNumber = 9 },
                });

                FileDescriptions description = manager.GetFileDescriptions(pdf);
                Assert.True(description.IsSigned);
                Assert.Equal(FileContentTypes.Pdf, description.ContentType);
                Assert.Equal(2, description.PageCount);
                using (var stream = File.OpenRead(pdf))
                {
                    // A second, direct read through the provider must find exactly one signature:
                    // valid, carrying the reason, applicant and algorithm, and the signer's
                    // thumbprint.
                    DigitalSignature signature = Assert.Single(new PdfDigitalSignatureProvider().ExtractDigitalSignature(stream));
                    Assert.True(signature.SigningIsValid);
                    Assert.Equal("Approved", signature.DigitalSignatureContent.Reason);
                    Assert.Equal("Lyon", signature.DigitalSignatureContent.Applicant);
                    Assert.Equal(AlgorithmId.Sha256, signature.DigitalSignatureContent.AlgorithmId);
                    Assert.Equal(certificate.CertificateInstance.Thumbprint, signature.CertificateInformation.CertificateInstance.Thumbprint);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SigningRefusesANonPdfAndAContextWithoutReason()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                CertificateInformation certificate = CertificateTests.CreatePfx(Path.Combine(dir, "signer.pfx"), "secret-4");
                string text = Path.Combine(dir, "note.txt");
                File.WriteAllText(text, "not a pdf");
                var manager = DigitalSignatureManager.CreateInstanceForPdf;

                // A text file has no signature provider; the CertificateException carries a
                // resource key as its message and the path of the refused file.
                var noProvider = Assert.Throws<CertificateException>(() => manager.Sign(text, new DigitalSignatureContext
                {
                    CertificateInformation = certificate,
                    DigitalSignatureContent = new DigitalSignatureContent { Reason = "r" },
                }));
                Assert.Equal("IO.Security.Certificate.NoAnalyseWithoutProvider", noProvider.Message);
                Assert.Equal(text, noProvider.CurrentFilePath);

                // An empty content with no Reason is refused with ArgumentNullException, and the
                // text is then checked to be unchanged by both refusals.
                Assert.Throws<ArgumentNullException>(() => manager.Sign(text, new DigitalSignatureContext
                {
                    CertificateInformation = certificate,
                    DigitalSignatureContent = new DigitalSignatureContent(),
                }));
                Assert.Equal("not a pdf", File.ReadAllText(text));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
