/*
 * Wraps an application/pkcs7-mime part whose Data holds DER-encoded CMS bytes, and reads the
 * smime-type Content-Type parameter to tell enveloped content from signed content. Decryption and
 * signed-content extraction both decode Data into a CMS object, turn the inner bytes into a string
 * with CommonEncodings.Default, and parse that string as a new MimeDocument. Encrypt works the
 * other way and replaces Data with an enveloped CMS. It does not change smime-type;
 * SetSMimeTypeToEnvelopedData sets that separately.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Limilabs.Infrastructure;
using Limilabs.Mail.Exceptions;
using Limilabs.Mail.Headers;
using Limilabs.Mail.SMIME;

namespace Limilabs.Mail.MIME
{
    [Serializable]
    class MimePkcs7Mime : MimeData
    {
        #region Properties (4) 

        public bool IsEncryped
        {
            // A missing smime-type parameter counts as encrypted, so such a part gives IsEncryped
            // true and IsSigned false.
            get { return SMimeType == "enveloped-data" || SMimeType == null; }
        }

        public bool IsSigned
        {
            get { return SMimeType == "signed-data"; }
        }

        string SMimeType
        {
            get
            {
                return ContentTypeHeader["smime-type"];
            }
            set
            {
                ContentTypeHeader["smime-type"] = value;
            }
        }

        #endregion Properties 

        #region Constructors (1) 

        internal MimePkcs7Mime(HeaderCollection headers)
            : base(headers)
        {
        }

        #endregion Constructors 

        #region Methods (7) 

        public EnvelopedCms ExtractEnvelopedCms()
        {
            var cms = new EnvelopedCms();
            cms.Decode(Data);
            return cms;
        }

        SignedCms ExtractSignedCms()
        {
            var cms = new SignedCms();
            cms.Decode(Data);
            return cms;
        }

        /// <summary>
        /// Decrypts enveloped message with the specified certificates.
        /// </summary>
        public MimeDocument DecryptContent(List<X509Certificate2> certificates)
        {
            // The list is copied into the collection that Decrypt searches for a certificate
            // matching one of the envelope's recipients.
            var certCol = new X509Certificate2Collection(certificates.ToArray());

            EnvelopedCms cms = ExtractEnvelopedCms();
            cms.Decrypt(certCol);

            // The decrypted bytes form a complete MIME entity, which is parsed as an independent
            // document.
            string eml = CommonEncodings.Default.GetString(cms.ContentInfo.Content);
            return new MimeDocumentFactory().CreateMimeDocument(eml);
        }

        /// <summary>
        /// Extracts mime content from signed entity.
        /// </summary>
        public MimeDocument ExtractSignedContent()
        {
            byte[] contentData = ExtractSignedCms().ContentInfo.Content;
            string eml = CommonEncodings.Default.GetString(contentData);
            return new MimeDocumentFactory().CreateMimeDocument(eml);
        }

        /// <summary>
        /// Gets the signature verifier.
        /// </summary>
        public SignatureVerifier GetSignatureVerifier()
        {
            // The method itself is handed over instead of a decoded SignedCms, so decoding happens
            // whenever the verifier calls it.
            return new SignatureVerifier(ExtractSignedCms);
        }

        /// <summary>
        /// Sets the type of the S mime to enveloped data.
        /// </summary>
        internal void SetSMimeTypeToEnvelopedData()
        {
            SMimeType = "enveloped-data";
        }

        public void Encrypt(List<X509Certificate2> certificates)
        {
            var ci = new ContentInfo(Data);
            var ecms = new EnvelopedCms(ci);

            var cmsRecipientCollection = new CmsRecipientCollection();
            // Each certificate becomes its own recipient, so the holder of any one of them can
            // decrypt the result.
            foreach (var certificate in certificates)
                cmsRecipientCollection.Add(new CmsRecipient(certificate));

            ecms.Encrypt(cmsRecipientCollection);
            Data = ecms.Encode();
        }

        #endregion Methods 
    }
}
