/*
 * Reads, signs and lists the signatures of PDF documents through iTextSharp, using BouncyCastle
 * for digests and certificate conversion. Sign takes the stream, certificate and appearance
 * settings from a DigitalSignatureProviderContext. It writes a signed copy to a temporary file,
 * computes a detached PKCS#7 signature with the context's RSA key, and then copies the signed file
 * back into the context stream. It runs the stamping at least twice: the first pass learns the
 * size of the encoded signature, and a later pass reserves exactly that much space.
 * UpdateAppearance sets the visible text, image, page and rectangle, and ExtractDigitalSignature
 * reads signature fields back into DigitalSignature objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using iTextSharp.text;
using iTextSharp.text.pdf;

using Lanlavik;
using Lanlavik.IO;

namespace Lanlavik.Security.Cryptography.Providers
{
    /// <summary>
    /// Fournisseur de signatures numériques pour les fichiers Pdf.
    /// </summary>
    /// <remarks>
    /// Cette classe utilise la librairie iTextSharp pour la gestion des fichiers.
    /// </remarks>
    public sealed class PdfDigitalSignatureProvider : IDigitalSignatureProvider
    {
        #region Methods

        /// <summary>
        /// Vérifie que le fournisseur est capable de gérer le flux
        /// </summary>
        /// <param name="providerContext">Context de signature.</param>
        /// <returns>
        /// <br><c>true</c> si le fournisseur peut lire le contenu fournie</br>
        /// <br><c>false</c> si le fournisseur ne reconnait pas le flux comme le sien</br>
        /// </returns>
        public bool IsStreamOperableOnProvider(DigitalSignatureProviderContext providerContext)
        {
            // Accepts the stream only when the context's lazy content detection reports Pdf.
            if (providerContext == null) { return false; }
            return (FileContentTypes.Pdf == providerContext.ContentType);
        }

        /// <summary>
        /// Obtient les propriétés d'un fichier.
        /// </summary>
        /// <param name="providerContext">Context de traitement de signature</param>
        /// <returns>Description du fichier ainsi obtenu.</returns>
        public FileDescriptions GetFileDescriptions(DigitalSignatureProviderContext providerContext)
        {
            // Checks run in order: context, then stream, then PDF type. Each failure throws before
            // any reader is created.
            if (providerContext == null)
            {
                throw new ArgumentNullException("providerContext", CertificateException.GetMessage("IO.Security.Certificate.NoAnalyseWithoutContext"));
            }

            // A missing stream is reported under the parameter name of the context that holds it.
            if (providerContext.Stream == null)
            {
                throw new ArgumentNullException("providerContext", CertificateException.GetMessage("IO.Security.Certificate.NoAnalyseWithoutStream"));
            }

            if (FileContentTypes.Pdf != providerContext.ContentType)
            {
                throw new CertificateException("IO.Security.Certificate.NoAnalyseWithoutProvider");
            }

            var fileDesc = new FileDescriptions(providerContext.Stream);
            // Rewinds so PdfReader parses from the start, wherever the FileDescriptions
            // constructor left the position.
            providerContext.Stream.Seek(0, SeekOrigin.Begin);
            var readerITS = new PdfReader(providerContext.Stream);

            try
            {
                fileDesc.ContentType = providerContext.ContentType;

                AcroFields afs = readerITS.AcroFields;
                var names = afs.GetSignatureNames();
                // A document counts as signed as soon as it has at least one signature field name.
                fileDesc.IsSigned = names.Count > 0;

                fileDesc.PageCount = readerITS.NumberOfPages;
                // iText numbers pages from 1, so the loop runs from 1 to PageCount inclusive and
                // adds one rectangle per page in that order.
                for (int i = 1; i <= fileDesc.PageCount; i++)
                {
                    Rectangle pageSize = readerITS.GetPageSize(i);
                    fileDesc._pagesSize.Add(new System.Windows.Rect(0, 0, pageSize.Width, pageSize.Height));
                }
            }
            finally
            {
                // The reader is closed in finally, so a failure while reading pages does not leave
                // it open.
                readerITS.Close();
                readerITS = null;
            }

            return fileDesc;
        }

        /// <summary>
        /// Créer une signature en fonction du contexte fournie.
        /// </summary>
        /// <param name="providerContext">Context de signature.</param>
        /// <returns>Information sur la signature.</returns>
        /// <remarks>
        /// <para><b>Note.</c> La validité de la signature dépend des paramètres de security</para>
        /// <para>présent sur le Runtime utilisé.</para>
        /// </remarks>
        public DigitalSignature GenerateSign(DigitalSignatureProviderContext providerContext)
        {
            if (providerContext == null)
            {
                throw new ArgumentNullException("providerContext", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithoutContext"));
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Signe le contenu fournie en utilisant le contexte fournie sur le flux.
        /// </summary>
        /// <param name="providerContext">Context de signature.</param>
        /// <remarks>
        /// Lors de l'appel à cette opération, le flux d'entrée ne sera pas considérée
        /// en tant que tel dans le contexte, le flux en sortie sera cependant dans
        /// le même flux (<c>Stream</c>) tel que spécifié lors de la création du contexte.
        /// </remarks>
        /// <exception cref="ArgumentNullException">L'argument <paramref name="providerContext"/> est <c>null</c>.</exception>
        public void Sign(DigitalSignatureProviderContext providerContext)
        {
            // This null check is the only failure reported directly; everything inside the try
            // below is wrapped as SignStoppedByError.
            if (providerContext == null)
            {
                throw new ArgumentNullException("providerContext", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithoutContext"));
            }

            // tempStreamLong and tempFileName hold the output of the current pass. successOnLong
            // turns true only once the signature is written. tempSisze is the signature length
            // learned from the previous pass, with -1 meaning none yet.
            var tempStreamLong = default(FileStream);
            var successOnLong = false;
            var tempFileName = default(string);
            var tempSisze = -1;

            try
            {
                var certificateInformation = providerContext.CertificateInformation;

                // Builds the certificate chain and converts each element to a BouncyCastle
                // certificate in chain order, leaf first; UpdateAppearance later reads the
                // signer's CN from element 0.
                var chainCertificate = new List<Org.BouncyCastle.X509.X509Certificate>();
                var chain = new X509Chain();
                chain.Build(certificateInformation.CertificateInstance);
                foreach (var chainElement in chain.ChainElements)
                {
                    chainCertificate.Add(DotNetUtilities.FromX509Certificate(chainElement.Certificate));
                }

                // The first pass reads the context stream from its current position; the
                // ContentType getter leaves a seekable stream rewound after detection.
                var readerITS = new PdfReader(providerContext.Stream);
                // Empty on the first pass; it later carries the appearance image from a previous
                // pass into the retry.
                var rectISG = default(iTextSharp.text.Image);

                try
                {
                    // Each pass stamps a new temporary copy. The loop ends with break once the
                    // reserved space fits the signature, or leaves through an exception.
                    while (true)
                    {
                        // Drops the previous pass's output before starting again, so only one
                        // temporary file exists at a time.
                        if (tempStreamLong != null)
                        {
                            tempStreamLong.Dispose(); tempStreamLong = null;
                        }

                        if (!string.IsNullOrEmpty(tempFileName) && File.Exists(tempFileName))
                        {
                            File.Delete(tempFileName);
                        }

                        // On a retry, the reader from the previous pass has already been consumed,
                        // so the stream is rewound and parsed again.
                        if (tempSisze > 0)
                        {
                            providerContext.Stream.Seek(0, SeekOrigin.Begin);
                            readerITS = new PdfReader(providerContext.Stream);
                        }

                        tempFileName = System.IO.Path.GetTempFileName();
                        tempStreamLong = new FileStream(tempFileName, FileMode.Create, FileAccess.ReadWrite);
                        // The last argument selects append mode, which writes the signature as an
                        // incremental update after the original bytes, so any existing signatures
                        // stay valid.
                        var stamperITS = PdfStamper.CreateSignature(readerITS, tempStreamLong, '\0', null, true);

                        try
                        {
                            var dictionaryITS = default(PdfDictionary);

                            PdfSignatureAppearance appearanceITS = stamperITS.SignatureAppearance;

                            try
                            {
                                // No private key goes to iText here; the signature value is
                                // computed below and supplied from outside.
                                appearanceITS.SetCrypto(null, chainCertificate.ToArray(), null, null);
                                // On a retry this is the image from the previous pass, so
                                // UpdateAppearance finds Image set and skips reading ImageStream
                                // again.
                                appearanceITS.Image = rectISG;

                                UpdateAppearance(readerITS, appearanceITS, providerContext.DigitalSignatureContent);

                                // Declares a detached PKCS#7 signature and copies Reason, Contact
                                // and Location from the appearance filled by UpdateAppearance.
                                var signITS = new PdfSignature(PdfName.AdobePpklite, PdfName.AdbePkcs7Detached);
                                signITS.Reason = appearanceITS.Reason;
                                signITS.Contact = appearanceITS.Contact;
                                signITS.Location = appearanceITS.Location;
                                appearanceITS.CryptoDictionary = signITS;

                                // The first pass reserves 15000 bytes; later passes reserve
                                // exactly the length measured in the previous pass.
                                var sizeSignature = 15000;
                                if (tempSisze > 0) { sizeSignature = tempSisze; }

                                var exclusionITS = new System.util.NullValueDictionary<PdfName, int>();
                                // Contents is written as hex between angle brackets, so it needs
                                // two characters per byte plus two. For example, 15000 bytes
                                // reserve 30002 characters.
                                exclusionITS[PdfName.Contents] = sizeSignature * 2 + 2;
                                // Fixes the file layout with the placeholder in place; RangeStream
                                // is only valid after this call.
                                appearanceITS.PreClose(exclusionITS);

                                var hashPrivateKey = default(AsymmetricKeyParameter);
                                // PdfPkcs7 gets the chain and the digest name but no key, because
                                // the signature value is set externally below.
                                var pks = new PdfPkcs7(hashPrivateKey, chainCertificate.ToArray(), null, providerContext.HashAlgorithm, false);

                                var digest = DigestUtilities.GetDigest(providerContext.HashAlgorithm);
                                var rangeSignatureStream = appearanceITS.RangeStream;
                                var temp = new byte[15000];
                                int read;
                                // Hashes every byte of the document except the Contents
                                // placeholder, reading in 15000-byte chunks.
                                while ((read = rangeSignatureStream.Read(temp, 0, temp.Length)) > 0)
                                {
                                    digest.BlockUpdate(temp, 0, read);
                                }
                                var digestToBeSigned = new byte[digest.GetDigestSize()];
                                digest.DoFinal(digestToBeSigned, 0);

                                // The same time value must go to both
                                // GetAuthenticatedAttributeBytes and GetEncodedPkcs7, so the
                                // attributes embedded in the PKCS#7 are exactly those that were
                                // signed.
                                var signaturetime = DateHelper.GetGMTDateTime(DateTime.Now);
                                // What actually gets signed is this authenticated-attribute block,
                                // which includes the document digest, not the digest alone.
                                var bAuthenticateAttribute = PdfPkcs7.GetAuthenticatedAttributeBytes(digestToBeSigned, signaturetime, null);

                                // Only a key of type RSACryptoServiceProvider is accepted; any
                                // other key type, or no key at all, ends signing with
                                // SignErrorNoRSAKey.
                                var rsaCryptoServiceProvide = providerContext.PreferedAsymmetricAlgorithm as RSACryptoServiceProvider;
                                if (rsaCryptoServiceProvide == null)
                                {
                                    throw new CertificateException("IO.Security.Certificate.SignErrorNoRSAKey");
                                }

                                var cspParams = new CspParameters();
                                cspParams.KeyContainerName = rsaCryptoServiceProvide.CspKeyContainerInfo.KeyContainerName;
                                cspParams.ProviderName = rsaCryptoServiceProvide.CspKeyContainerInfo.ProviderName;
                                cspParams.ProviderType = rsaCryptoServiceProvide.CspKeyContainerInfo.ProviderType;
                                cspParams.Flags = CspProviderFlags.NoPrompt;

                                rsaCryptoServiceProvide.PersistKeyInCsp = true;
                                // SignData hashes the attribute bytes with the context's hash
                                // object and signs them with the RSA key. That hash object comes
                                // from the same AlgorithmId as the digest name used above.
                                var rgbHash = rsaCryptoServiceProvide.SignData(bAuthenticateAttribute, providerContext.HashAlgorithmObject);

                                pks.SetExternalDigest(rgbHash, null, "RSA");
                                // Builds the final detached PKCS#7 from the document digest, the
                                // external RSA value and the chain.
                                var encodedSig = pks.GetEncodedPkcs7(digestToBeSigned, signaturetime, null, null);

                                // Fails when the encoding exceeds the reserved size by more than
                                // two bytes. On the first pass this means longer than 15002 bytes.
                                if (sizeSignature + 2 < encodedSig.Length)
                                {
                                    throw new CertificateException("IO.Security.Certificate.SignErrorNotEnoughSpace");
                                }

                                // The first pass always takes this branch because tempSisze starts
                                // at -1. For example, a 6000-byte encoding sets tempSisze to 6000,
                                // and the next pass reserves 12002 hex characters. A later
                                // encoding that is still longer triggers one more pass.
                                if (tempSisze < encodedSig.Length)
                                {
                                    tempSisze = encodedSig.Length;
                                    rectISG = iTextSharp.text.Image.GetInstance(appearanceITS.Image);
                                    continue;
                                }

                                // Pads the encoding with zeros to exactly the reserved length,
                                // which Close requires to fill the placeholder.
                                byte[] paddedSig = new byte[tempSisze];
                                System.Array.Copy(encodedSig, 0, paddedSig, 0, encodedSig.Length);

                                dictionaryITS = new PdfDictionary();
                                dictionaryITS.Put(PdfName.Contents, new PdfString(paddedSig).SetHexWriting(true));
                                successOnLong = true;
                            }
                            finally
                            {
                                // Close writes Contents into the placeholder and finishes the
                                // temporary file. The handle is then dropped, and the outer
                                // finally reopens the file by name.
                                if (dictionaryITS != null && successOnLong)
                                {
                                    appearanceITS.Close(dictionaryITS);
                                    tempStreamLong = null;
                                }
                            }

                            // Leaves the loop when the signature fits; retries have already gone
                            // back to the top through continue.
                            break;
                        }
                        finally
                        {
                            stamperITS = null;
                        }
                    }

                }
                finally
                {
                    // This finally runs on success and on failure, so the reader is always closed
                    // and the temporary file always removed.
                    readerITS.Close();
                    readerITS = null;

                    if (successOnLong &&
                        !string.IsNullOrEmpty(tempFileName) &&
                        File.Exists(tempFileName))
                    {
                        using (tempStreamLong = new FileStream(tempFileName, FileMode.Open, FileAccess.Read))
                        {
                            // Replaces the whole content of the context stream with the signed
                            // file and rewinds it, so the stream must be writable and seekable.
                            providerContext.Stream.SetLength(0);
                            StreamHelper.CopyStream(tempStreamLong, providerContext.Stream);
                            providerContext.Stream.Seek(0, System.IO.SeekOrigin.Begin);
                        }
                        tempStreamLong = null;
                    }
                    else
                    {
                        // On failure, the context stream is left untouched and only the temporary
                        // handle is released.
                        if (tempStreamLong != null)
                        {
                            tempStreamLong.Dispose();
                        }
                        tempStreamLong = null;
                    }

                    if (!string.IsNullOrEmpty(tempFileName) && File.Exists(tempFileName))
                    {
                        File.Delete(tempFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the try, including the CertificateExceptions thrown above,
                // reaches the caller as SignStoppedByError with the original exception as inner
                // exception.
                throw new CertificateException("IO.Security.Certificate.SignStoppedByError", ex);
            }
        }

        /// <summary>
        /// Vérifie que le flux fournie n'as pas été altéré.
        /// </summary>
        /// <param name="stream">Flux contenant les informations.</param>
        /// <returns>
        /// <br><c>true</c> si le flux est valide</br>
        /// <br><c>false</c> si le flux n'est pas valide</br>
        /// </returns>
        public bool VerifyIntegrity(Stream stream)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Vérifie que le certificat n'est pas altéré par un tierce individus.
        /// </summary>
        /// <param name="stream">Flux contenant les informations.</param>
        /// <returns>
        /// <br><c>true</c> si le certificat est valide</br>
        /// <br><c>false</c> si le certifcat n'est pas valide</br>
        /// </returns>
        public bool VerifyCertificate(Stream stream)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Vérifie que certificat est valide dans le context de l'empreinte numérique
        /// </summary>
        /// <param name="certificate">Certificat à tester.</param>
        /// <returns>
        /// <br><c>true</c> si la situation du certificat est valide pour le contexte des empreintes</br>
        /// <br><c>false</c> si la situation du certificat n'est pas valide pour l'usage demandée</br>
        /// </returns>
        public bool VerifyCertificate(X509Certificate2 certificate)
        {
            if (certificate == null) { return false; }
            return DigitalSignatureFrameworkProvideHelper.VerifyCertificate(certificate);
        }

        /// <summary>
        /// Extrait les signatures numériques du contenu fournie.
        /// </summary>
        /// <param name="stream">Document possiblement signé.</param>
        /// <returns>La liste des signatures présentes.</returns>
        public DigitalSignatureCollection ExtractDigitalSignature(Stream stream)
        {
            // A stream that exists but cannot be read is reported with the same
            // ArgumentNullException as a null stream.
            if (stream == null || !stream.CanRead)
            {
                throw new ArgumentNullException("stream", CertificateException.GetMessage("IO.Security.Certificate.NoExtractSignsWithoutStream"));
            }

            var digitalSignCollection = new DigitalSignatureCollection();

            var readerITS = new PdfReader(stream);

            try
            {
                try
                {
                    var acroFieldITS = readerITS.AcroFields;
                    // With no form fields there are no signatures, so an empty collection is
                    // returned; the finally still closes the reader.
                    if (acroFieldITS == null)
                    {
                        return digitalSignCollection;
                    }

                    var names = acroFieldITS.GetSignatureNames();
                    // Builds one DigitalSignature per signature field, in the order iText returns
                    // the names.
                    foreach (string name in names)
                    {
                        var identityCertificate = new CertificateIdentity();
                        var certificateInfo = default(CertificateInformation);
                        var signatureContentInfo = new DigitalSignatureContent();

                        var signatureInfo = new DigitalSignature() { SigningName = name, DigitalSignatureContent = signatureContentInfo };

                        // VerifySignature parses the field's PKCS#7 data; its values fill the
                        // content, certificate and validity of this entry.
                        var pkcs7ITS = acroFieldITS.VerifySignature(name);
                        // Unrecognised algorithm names become null, which GetHashAlgorithm in the
                        // context later treats as SHA-256.
                        signatureContentInfo.AlgorithmId = LoadHashAlgorithm(pkcs7ITS.GetHashAlgorithm());
                        // Location is read back into Applicant, mirroring UpdateAppearance, which
                        // writes Applicant into Location when signing.
                        signatureContentInfo.Applicant = pkcs7ITS.Location;
                        signatureContentInfo.Reason = pkcs7ITS.Reason;

                        var certificateTest = default(X509Certificate2);
                        // If the BouncyCastle certificate cannot be converted through its DER
                        // encoding, certificateTest stays null and the issuer-based lookup below
                        // is used.
                        try
                        {
                            certificateTest = new X509Certificate2(pkcs7ITS.SigningCertificate.GetEncoded());
                        }
                        catch (Exception) { }

                        try
                        {
                            // Without a usable certificate, the entry is described only by issuer
                            // and local machine name and looked up through CertificateHelper.
                            if (certificateTest == null)
                            {
                                identityCertificate.Issuer = pkcs7ITS.SigningCertificate.IssuerDN.ToString();
                                identityCertificate.SerialNumber = string.Empty;
                                identityCertificate.Thumbprint = string.Empty;
                                identityCertificate.MachineName = System.Environment.MachineName;

                                certificateInfo = CertificateHelper.LocateCertificate(identityCertificate);
                            }
                            else
                            {
                                certificateInfo = CertificateInformationHelper.CreateInformation(identityCertificate, certificateTest);
                            }
                        }
                        catch (Exception) { }

                        // Any failure above leaves certificateInfo null; this fallback ensures
                        // every entry gets a CertificateInformation.
                        if (certificateInfo == null)
                        {
                            certificateInfo = new CertificateInformation(identityCertificate);
                        }

                        signatureInfo.CertificateInformation = certificateInfo;

                        signatureInfo.SigningDateTime = pkcs7ITS.SignDate;
                        // Verify checks the signature value against the signed bytes, so a
                        // document altered after signing yields false here rather than an
                        // exception.
                        signatureInfo.SigningIsValid = pkcs7ITS.Verify();

                        try
                        {
                            signatureInfo._signingValue = null;
                        }
                        catch (Exception) { }

                        digitalSignCollection.Add(signatureInfo);
                    }
                }
                catch (Exception e)
                {
                    // Failures other than the ones swallowed above stop the extraction, and no
                    // partial collection is returned.
                    throw new CertificateException("IO.Security.Certificate.ExtractSignsError", e);
                }
            }
            finally
            {
                readerITS.Close();
            }

            return digitalSignCollection;
        }

        /// <summary>
        /// Met à jour l'apparence de la signature en utilisant l'information fournie
        /// </summary>
        /// <param name="readerITS">Lecteur du flux de sortie.</param>
        /// <param name="appearanceITS">Information sur l'apparence de la signature.</param>
        /// <param name="digitalSignatureContent">Contenu de l'empreinte numérique.</param>
        private static void UpdateAppearance(PdfReader readerITS, PdfSignatureAppearance appearanceITS, DigitalSignatureContent digitalSignatureContent)
        {
            // Fills the appearance from DigitalSignatureContent. It also changes that object:
            // PageNumber is clamped and, in some cases, ImageStream is replaced.
            appearanceITS.Layer2Font = new Font(Font.COURIER, 10);
            appearanceITS.Reason = digitalSignatureContent.Reason;
            appearanceITS.Contact = digitalSignatureContent.EmailAddress;

            // An empty Applicant becomes "..." so Location is never empty; in the text layout this
            // means a location line is always added.
            if (string.IsNullOrEmpty(digitalSignatureContent.Applicant))
            {
                appearanceITS.Location = "...";
            }
            else
            {
                appearanceITS.Location = digitalSignatureContent.Applicant;
            }

            // An image-only render uses a single space as text, so only the image shows.
            if (digitalSignatureContent.Render == RenderSignature.ImageRender)
            {
                appearanceITS.Layer2Text = " ";
            }
            else
            {
                // Builds the text as the signer's CN, then "\n- reason" and "\n- location" when
                // present. For example, reason "Approval" with no applicant gives "CN\n-
                // Approval\n- ...".
                var textSignatureSB = new System.Text.StringBuilder();
                if (appearanceITS.CertChain != null && appearanceITS.CertChain.Length > 0)
                {
                    textSignatureSB.Append(
                                            PdfPkcs7.GetSubjectFields(appearanceITS.CertChain[0]).GetField("CN"));
                }
                else
                {
                    textSignatureSB.Append(string.Empty);
                }

                if (!string.IsNullOrEmpty(appearanceITS.Reason))
                {
                    textSignatureSB.Append('\n').Append("- ").Append(appearanceITS.Reason);
                }
                if (!string.IsNullOrEmpty(appearanceITS.Location))
                {
                    textSignatureSB.Append('\n').Append("- ").Append(appearanceITS.Location);
                }

                appearanceITS.Layer2Text = textSignatureSB.ToString();
            }

            // With NoRender, SetVisibleSignature is never called and the signature is added
            // without a visible rectangle.
            if (digitalSignatureContent.Render != RenderSignature.NoRender)
            {
                // Clamps the page into 1..page count. For example, 0 becomes 1, and 12 becomes 5
                // in a 5-page document.
                if (digitalSignatureContent.PageNumber < 1)
                {   // Si pas de page ou -1, alors la première page
                    digitalSignatureContent.PageNumber = 1;
                }
                else
                {
                    int maxPageCount = readerITS.NumberOfPages;
                    if (digitalSignatureContent.PageNumber > maxPageCount)
                    {
                        digitalSignatureContent.PageNumber = maxPageCount;
                    }
                }

                // A verified render with no image disposes the caller's ImageStream and, when the
                // embedded EmptyImage.png resource exists, replaces it with a copy of that
                // resource.
                if (appearanceITS.Image == null && digitalSignatureContent.Render == RenderSignature.VerifiedRender)
                {
                    if (digitalSignatureContent.ImageStream != null)
                    {
                        digitalSignatureContent.ImageStream.Dispose();
                    }
                    var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    if (assembly.GetManifestResourceInfo("Lanlavik.Security.Cryptography.Providers.EmptyImage.png") != null)
                    {
                        digitalSignatureContent.ImageStream = new MemoryStream(0);
                        StreamHelper.CopyStream(assembly.GetManifestResourceStream("Lanlavik.Security.Cryptography.Providers.EmptyImage.png"), digitalSignatureContent.ImageStream);
                        digitalSignatureContent.ImageStream.Seek(0, SeekOrigin.Begin);
                    }
                }

                try
                {
                    // Errors while loading the image are swallowed, and the signature is then
                    // drawn without an image.
                    if (appearanceITS.Image == null)
                    {
                        if (digitalSignatureContent.ImageStream != null && digitalSignatureContent.ImageStream.Length > 0)
                        {
                            digitalSignatureContent.ImageStream.Seek(0, SeekOrigin.Begin);
                            appearanceITS.Image = iTextSharp.text.Image.GetInstance(digitalSignatureContent.ImageStream);
                        }
                    }
                }
                catch(Exception) { }
                
                // Size comes from Sizes when given, otherwise from the image's own size (except
                // for verified renders), otherwise a 100 by 50 default.
                var rectInput = default(iTextSharp.text.Rectangle);
                if (digitalSignatureContent.Sizes != null)
                {
                    rectInput = new Rectangle(0, 0,
                                            (float)digitalSignatureContent.Sizes.Value.Width,
                                            (float)digitalSignatureContent.Sizes.Value.Height);
                }
                else if (appearanceITS.Image != null && digitalSignatureContent.Render != RenderSignature.VerifiedRender)
                {
                    rectInput = new Rectangle(0, 0, appearanceITS.Image.Width, appearanceITS.Image.Height);
                }
                else
                {
                    rectInput = new Rectangle(0, 0, 100, 50);
                }

                // Position is clamped in PDF user units against the page size of the chosen page;
                // without a Position the rectangle starts at 0,0 and is not shrunk.
                var pageRect = readerITS.GetPageSize(digitalSignatureContent.PageNumber);
                var positionX = 0f;
                var positionY = 0f;
                if(digitalSignatureContent.Position != null)
                {
                    positionX = (float)digitalSignatureContent.Position.Value.X;
                    // A coordinate beyond the page edge puts the box flush with that edge. For
                    // example, on a 595-wide page, X = 700 with width 100 gives X = 495.
                    if (digitalSignatureContent.Position.Value.X < 0)
                    {
                        positionX = 0;
                    }
                    else if (digitalSignatureContent.Position.Value.X > pageRect.Width)
                    {
                        positionX = pageRect.Width - rectInput.Width;
                    }

                    positionY = (float)digitalSignatureContent.Position.Value.Y;
                    if (digitalSignatureContent.Position.Value.Y < 0)
                    {
                        positionY = 0;
                    }
                    else if (digitalSignatureContent.Position.Value.Y > pageRect.Height)
                    {
                        positionY = pageRect.Height - rectInput.Height;
                    }


                    // Si la position de départ est bonne, alors s'assure que la position finale est bonne
                    if (positionX + rectInput.Width > pageRect.Width)
                    {
                        // When the box starts inside the page but overruns it, the box is shrunk
                        // instead of moved. For example, X = 550 and width 100 on a 595-wide page
                        // give width 45.
                        rectInput = new Rectangle(0, 0, 
                                                pageRect.Width - positionX, 
                                                rectInput.Height);
                    }

                    if (positionY + rectInput.Height > pageRect.Height)
                    {
                        rectInput = new Rectangle(0, 0, 
                                                rectInput.Width, 
                                                pageRect.Height - positionY);
                    }
                }

                // Converts the origin and size into iText's lower-left and upper-right corners.
                rectInput = new Rectangle(positionX, positionY, rectInput.Width + positionX, rectInput.Height + positionY);
                // The null field name lets iText create a new signature field for this rectangle
                // on the clamped page.
                appearanceITS.SetVisibleSignature(rectInput, digitalSignatureContent.PageNumber, null);
            }
        }

        /// <summary>
        /// Transforme l'élément en entrée en un <c>AlgorithmId</c>.
        /// </summary>
        /// <param name="algorithmId">Algorithme courant</param>
        /// <returns>Algorithm contenue</returns>
        /// <remarks>Peut être <c>nothing</c></remarks>
        private static AlgorithmId? LoadHashAlgorithm(string algorithmId)
        {
            var currentAlg = default(AlgorithmId?);
            // Accepts each SHA name with or without the hyphen; any other string, including null,
            // matches no case and returns null. For example, "SHA-384" gives Sha384 and "MD5"
            // gives null.
            switch (algorithmId)
            {
                case "SHA-1":
                case "SHA1":
                    currentAlg = AlgorithmId.Sha1;
                    break;
                case "SHA-256":
                case "SHA256":
                    currentAlg = AlgorithmId.Sha256;
                    break;
                case "SHA-384":
                case "SHA384":
                    currentAlg = AlgorithmId.Sha384;
                    break;
                case "SHA-512":
                case "SHA512":
                    currentAlg = AlgorithmId.Sha512;
                    break;
            }
            return currentAlg;
        }
        #endregion
    }
}
