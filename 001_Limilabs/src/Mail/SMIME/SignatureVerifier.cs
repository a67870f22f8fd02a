/*
 * Checks S/MIME signatures on a SignedCms that is loaded on first use through a supplied delegate
 * and then cached. Signer e-mail addresses are read from each signer's certificate, and
 * CheckSigner compares them case-insensitively against an expected address, throwing
 * SignatureException when none matches.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.Pkcs;
using Limilabs.Infrastructure;

namespace Limilabs.Mail.SMIME {
    [Serializable]
    class SignatureVerifier {
        /// <summary>
        /// Not serialized, so after deserialization the next SignedCms access reloads it through
        /// the loader.
        /// </summary>
        [NonSerialized]
        SignedCms? _cached;

        readonly Limilabs.Infrastructure.Func<SignedCms> _lazyLoader;

        public SignatureVerifier (Limilabs.Infrastructure.Func<SignedCms> lazyLoader) {
            _lazyLoader = lazyLoader;
        }

        public List<string> GetSignerEmails () {
            var emails = new List<string>();

            SignerInfo signerInfo;
            var enumerator = SignedCms.SignerInfos.GetEnumerator();
            while (enumerator.MoveNext()) {
                signerInfo = enumerator.Current;
                emails.Add(signerInfo.Certificate!.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.EmailName, false));
            }

            return emails;
        }

        public SignedCms SignedCms {
            get {
                if (_cached is null) {
                    _cached = _lazyLoader();
                }

                return _cached;
            }
        }

        public void CheckSigner (string signerAddress) {
            var emails = GetSignerEmails();
            if (emails.Find(x => CaseInsensitive.AreEqual(x, signerAddress)) is null) {
                throw new SignatureException(signerAddress + " not in the signers list: " + string.Join(", ", emails.ToArray()));
            }
        }

        public void CheckSignature (bool verifySignatureOnly) {
            SignedCms.CheckSignature(verifySignatureOnly);
        }
    }
}
