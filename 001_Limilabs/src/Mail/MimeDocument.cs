/*
 * Wraps a parsed root MIME entity and exposes its S/MIME and DKIM state. The constructor registers
 * header listeners for MIME-Version and DKIM-Signature, checks whether an application/pkcs7-mime
 * root is encrypted or signed, and for a multipart/signed root creates a verifier that gets its
 * SignedCms lazily. Signature checks go through the verifier, while Decrypt and ExtractSigned
 * return new documents that keep the outer encryption or signature state. DKIM signing hashes the
 * rendered body, writes a DKIM-Signature header with an empty signature, canonicalizes the
 * headers, signs them with RSA and then stores the signature in that header.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Collections.Generic;
using Limilabs.Infrastructure;
using Limilabs.Mail.DKIM;
using Limilabs.Mail.Headers.Infrastructure;
using Limilabs.Mail.Headers.Listeners;
using Limilabs.Mail.MIME;
using Limilabs.Mail.SMIME;
using System.Security.Cryptography.Pkcs;

namespace Limilabs.Mail
{
    [Serializable]
    public class MimeDocument
    {
        private readonly MimeBase _root;
        private StringHeader _mimeVersionListener;
        private DKIMSignatureHeader _dkimSignatureListener;

        private SignatureVerifier _verifier;
        /// <summary>
        /// A delegate, so the EnvelopedCms is extracted only when GetEnvelopedCms is called; a
        /// non-null value is what makes IsEncrypted true.
        /// </summary>
        private Limilabs.Infrastructure.Func<EnvelopedCms> _envelopedCms;

        internal bool IsSigned
        {
            get { return _verifier != null; }
        }

        internal bool IsEncrypted
        {
            get { return _envelopedCms != null; }
        }

        /// <summary>
        /// Set by ProcessMimePkcs7 from the pkcs7-mime root; when true, Decrypt can be called.
        /// </summary>
        internal bool NeedsDecryption { get; private set; }
        internal bool NeedsExtractSigned { get; private set; }

        public MimeBase Root
        {
            get { return _root; }
        }

        public string MimeVersion
        {
            get { return _mimeVersionListener.Value; }
            set { _mimeVersionListener.Value = value; }
        }

        public DKIMSignatureInfo DKIMSignatureInfo
        {
            get { return _dkimSignatureListener.DKIMInfo; }
        }

        private void MustBeSigned()
        {
            if (_verifier == null)
                throw new SignatureException("The document is not signed or is malformed. Please use IsSigned property to determine if it was signed.");
        }

        private void MustBeEncrypted()
        {
            if (_envelopedCms == null)
                throw new MailException("The document is not encrypted or is malformed. Please use IsEncrypted property to determine if it was encrypted.");
        }

        internal void SetVerifier(SignatureVerifier verifier)
        {
            _verifier = verifier;
        }

        internal void CheckSignature(bool verifySignatureOnly)
        {
            MustBeSigned();
            _verifier.CheckSignature(verifySignatureOnly);
        }

        internal SignedCms GetSignedCms()
        {
            MustBeSigned();
            return _verifier.SignedCms;
        }

        internal void CheckSigner(string signerAddress)
        {
            MustBeSigned();
            _verifier.CheckSigner(signerAddress);
        }

        internal EnvelopedCms GetEnvelopedCms()
        {
            MustBeEncrypted();
            return _envelopedCms();
        }

        internal void ReSignWith(X509Certificate2 certificate)
        {
            var signed = Root as MimeSigned;

            if (signed == null)
                throw new SignatureException("The root of the document is not multipart/signed. Please sign the document first.");

            // Re-signing replaces the signature part, so the verifier is also replaced to check
            // the new SignedCms and not a stale one.
            signed.ReSignWith(certificate);

            SetVerifier(new SignatureVerifier(signed.GetSignedCms));
        }

        internal bool IsDKIMSigned
        {
            get { return !_dkimSignatureListener.IsEmpty; }
        }

        /// <summary>
        /// The body hash must be calculated before the signature is created/validated.
        /// </summary>
        internal bool IsDKIMBodyHashValid()
        {
            var info = DKIMSignatureInfo;
            var bh = info.BodyHash;
            // Compares the bh value carried in the DKIM-Signature header with the hash stored on
            // the root, which must have been computed beforehand.
            var bodyHash = Root.DKIMBodyHash;

            return ArrayUtils.AreEqual(bh, bodyHash);
        }

        /// <summary>
        /// Returns false instead of throwing on failure. It checks, in order, the body hash, the
        /// validity of the header info, and then the RSA signature over the ASCII bytes of the
        /// canonicalized headers, using the hash named in the header.
        /// </summary>
        internal bool CheckDKIMSignature(RSACryptoServiceProvider rsa)
        {
            if (!IsDKIMBodyHashValid())
                return false;

            var info = DKIMSignatureInfo;
            if (!info.IsValid(true))
                return false;

            byte[] signature = info.GetSignature();

            DKIMHashAlgorithm hash = info.GetHashAlgorithmName();
            CanonicalizationType canon = info.GetHeaderCanonicalization();

            var list = Root.Headers.GetUpdatedHeaders();
            var headerCanon = new HeaderCanonicalization(list);
            string canonHeaders = headerCanon.Canonicalize(canon);

            return rsa.VerifyData(CommonEncodings.ASCII.GetBytes(canonHeaders),
                hash.RSAName,
                signature);
        }

        /// <summary>
        /// Gets the public key for the header's selector and domain from DNS; when no key is found
        /// the result is false. The key object is disposed after the check.
        /// </summary>
        internal bool CheckDKIMSignature()
        {
            var dkimInfo = DKIMSignatureInfo;

            var dnsService = new DnsPublicKeyService();

            using (var rsa = dnsService.GetRSA(dkimInfo.Selector, dkimInfo.Domain))
            {
                if (rsa == null)
                    return false;

                return CheckDKIMSignature(rsa);
            }
        }

        internal void AddListener(BaseHeader listener)
        {
            Root.Headers.AddListener(listener);
        }

        void CreateListners()
        {
            _mimeVersionListener = new StringHeader("MIME-Version");
            _dkimSignatureListener = new DKIMSignatureHeader();

            AddListener(_mimeVersionListener);
            AddListener(_dkimSignatureListener);
        }

        /// <summary>
        /// Listeners are attached first so header values are tracked. A pkcs7-mime root may set the
        /// verifier in ProcessMimePkcs7; SetSignatureVerifier acts only when the root is
        /// multipart/signed.
        /// </summary>
        internal MimeDocument(MimeBase root)
        {
            _root = root;

            CreateListners();
            ProcessMimePkcs7();
            SetSignatureVerifier();
        }

        void SetSignatureVerifier()
        {
            var signed = Root as MimeSigned;
            if (signed == null)
                return;

            var verifier = new SignatureVerifier(signed.GetSignedCms);
            SetVerifier(verifier);
        }

        void ProcessMimePkcs7()
        {
            var p7m = Root as MimePkcs7Mime;

            if (p7m != null)
            {
                NeedsDecryption = p7m.IsEncryped;
                NeedsExtractSigned = p7m.IsSigned;

                if (p7m.IsEncryped)
                    _envelopedCms = p7m.ExtractEnvelopedCms;

                if (p7m.IsSigned)
                    _verifier = p7m.GetSignatureVerifier();
            }
        }

        public void Render(StringBuilder writer)
        {
            _root.Render(writer);
        }

        /// <summary>
        /// Must run in this order: the body hash is computed and stored on both the root and the
        /// info; the info is assigned to the listener with an empty signature tag before the
        /// headers are read, so the canonicalized header text includes the DKIM-Signature header
        /// without a signature value. The header is then updated again with the computed signature.
        /// </summary>
        internal void DKIMSign(RSACryptoServiceProvider rsa, DKIMSignatureInfo signatureInfo)
        {
            signatureInfo.ThrowOnError(false);

            var builder = new StringBuilder();
            Root.RenderBody(builder);
            string body = builder.ToString();

            var hash = new DKIMHashComputer(body, signatureInfo.Length);
            byte[] bodyHash = hash.ComputeHash(signatureInfo.GetHashAlgorithmName(),
                signatureInfo.GetBodyCanonicalization());

            Root.DKIMBodyHash = bodyHash;

            signatureInfo.BodyHash = bodyHash;
            signatureInfo.SignatureTag = "";
            _dkimSignatureListener.DKIMInfo = signatureInfo;

            var list = Root.Headers.GetUpdatedHeaders();
            
            var headerCanon = new HeaderCanonicalization(list);
            string canonHeaders = headerCanon.Canonicalize(signatureInfo.GetHeaderCanonicalization());

            byte[] source = CommonEncodings.ASCII.GetBytes(canonHeaders);
            byte[] signature = rsa.SignData(source, signatureInfo.GetHashAlgorithmName().RSAName);

            signatureInfo.SetSignature(signature);
            _dkimSignatureListener.DKIMInfo = signatureInfo;
        }

        /// <summary>
        /// Decrypts the root into a new document and passes the outer extractor to it, so the
        /// decrypted document still reports IsEncrypted and can return the EnvelopedCms.
        /// </summary>
        internal MimeDocument Decrypt(List<X509Certificate2> certificates)
        {
            if (!NeedsDecryption)
                throw new MailException("The document is not encrypted. Please use NeedsDecryption property to determine if it was encrypted.");

            var p7m = (MimePkcs7Mime)Root;
            MimeDocument document = p7m.DecryptContent(certificates);
            document._envelopedCms = p7m.ExtractEnvelopedCms;

            return document;
        }

        /// <summary>
        /// Unwraps the signed content into a new document and gives it the outer verifier, so the
        /// result reports IsSigned and checks against the original signature.
        /// </summary>
        internal MimeDocument ExtractSigned()
        {
            if (!NeedsExtractSigned)
                throw new MailException("The document is not signed or is malformed. Please use NeedsExtractSigned property to determine if it was signed.");

            var p7m = (MimePkcs7Mime)Root;
            MimeDocument document = p7m.ExtractSignedContent();
            document.SetVerifier(p7m.GetSignatureVerifier());

            return document;
        }
    }
}
