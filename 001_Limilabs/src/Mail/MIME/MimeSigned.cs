/*
 * Represents a multipart/signed entity whose first part is the signed content and whose second
 * part is the PKCS#7 signature. When a message is parsed, the raw text of the first part is kept
 * as bytes, and the SignedCms is built lazily from those bytes and the signature part the first
 * time it is needed. Signing keeps only the first part, renders it, computes a detached CMS
 * signature over the rendered bytes, appends a new signature part and sets the micalg parameter.
 * The certificate and SignedCms are not serialized; only the raw content bytes are.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Limilabs.Cryptography;
using Limilabs.Infrastructure;

namespace  Limilabs.Mail.MIME
{
    [Serializable]
    public class MimeSigned : MimeMultipart
    {
        [NonSerialized]
        X509Certificate2 _certificate;

        /// <summary>
        /// The exact bytes the signature covers: the first part as received while parsing, or as
        /// rendered when signing.
        /// </summary>
        byte[] _rawContentData;
        [NonSerialized]
        SignedCms _signedCms;

        internal MimeSigned(Headers.HeaderCollection headers)
            : base(headers)
        {
        }

        internal void SetXPkcs7SignatureProtocol()
        {
            ContentTypeHeader["protocol"] = "application/x-pkcs7-signature";
        }

        public void SignWith(X509Certificate2 certificate)
        {
            _certificate = certificate;
            CreateOrUpdateSignature();
        }

        /// <summary>
        /// Captures the first part's raw text before the base class processes the parts, because
        /// the signature must be checked against the bytes exactly as they appeared.
        /// </summary>
        internal override void ProcessRawStringParts(List<StringPart> parts)
        {
            _rawContentData = GetSignedData(parts);
            base.ProcessRawStringParts(parts);
        }

        private static byte[] GetSignedData(List<StringPart> stringParts)
        {
            if (stringParts.Count == 0)
                return null;

            return CommonEncodings.Default.GetBytes(stringParts[0].GetString());
        }

        private MimePkcs7Signature GetP7sSignature()
        {
            if (Parts.Count < 2)
                return null;

            return Parts[1] as MimePkcs7Signature;
        }

        /// <summary>
        /// Builds the SignedCms once and then reuses it; it throws SignatureException when the
        /// content or the signature part is missing.
        /// </summary>
        private void EnsureSignatureWasParsed()
        {
            if (_signedCms != null)
                return;

            if (_rawContentData == null)
                throw new SignatureException("There is no signed content. The message is malformed.");

            MimePkcs7Signature p7s = GetP7sSignature();
            if (p7s == null)
                throw new SignatureException("Signature was not found. The message is malformed.");

            _signedCms = p7s.GetSignedCmsFor(_rawContentData);
        }

        public void CheckSignature(bool verifySignatureOnly)
        {
            EnsureSignatureWasParsed();

            _signedCms.CheckSignature(verifySignatureOnly);
        }

        public void ReSignWith(X509Certificate2 certificate)
        {
            _certificate = certificate;
            CreateOrUpdateSignature();
        }

        void CreateSignature()
        {
            if (_rawContentData == null)
                throw new SignatureException("No content to sign was found.");

            if (_certificate == null)
                throw new SignatureException("Certificate was not set.");
            
            var contentInfo = new ContentInfo(_rawContentData);

            // The second argument marks the signature as detached: the content is not embedded,
            // and the CMS data holds only the signature over it.
            _signedCms = new SignedCms(contentInfo, true);

            var cmsSigner = new CmsSigner(_certificate);
            // Includes the whole certificate chain in the signature so a verifier can build the
            // chain from the message.
            cmsSigner.IncludeOption = X509IncludeOption.WholeChain;

            cmsSigner.SignedAttributes.Add(MSOEEncryptionKeyPreference.From(_certificate));
            cmsSigner.SignedAttributes.Add(new Pkcs9SigningTime(DateTime.Now));
             
            _signedCms.ComputeSignature(cmsSigner);

            // Records the digest used, in upper case, as the micalg parameter of the Content-Type.
            SetHashAlgorithm(cmsSigner.DigestAlgorithm.FriendlyName);
        }

        private void SetHashAlgorithm(string hashAlgorithmUsed)
        {
            ContentTypeHeader["micalg"] = hashAlgorithmUsed.ToUpper();
        }
        
        /// <summary>
        /// The steps run in a fixed order: drop any old signature part, render the first part, sign
        /// exactly those bytes, then append the new signature. Rendering after removal means
        /// re-signing replaces the old signature instead of adding a second one.
        /// </summary>
        private void CreateOrUpdateSignature()
        {
            RemoveAllPartsExceptFirst();
            string signedContent = Parts[0].Render();

            _rawContentData = CommonEncodings.Default.GetBytes(signedContent);
            CreateSignature();

            var factory = new MimeFactory();
            MimeData signature = factory.CreatePkcs7Signature(_signedCms.Encode());

            Parts.Add(signature);
        }

        private void RemoveAllPartsExceptFirst()
        {
            // With a single part the count is zero and nothing is removed.
            Parts.RemoveRange(1, Parts.Count -1);
        }
        
        internal SignedCms GetSignedCms()
        {
            EnsureSignatureWasParsed();
            
            return _signedCms;
        }
    }
}
