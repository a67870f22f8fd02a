/*
 * Holds the input stream and signing settings that a digital-signature provider reads, and derives
 * some values from them lazily on first read. ContentType detects the stream's file type once and
 * rewinds the stream, so providers can use it to decide whether they accept the stream and then
 * read from the start. HashAlgorithm and HashAlgorithmObject both map
 * DigitalSignatureContent.AlgorithmId through the same table with the same defaults, so the digest
 * name and the hash instance used in one signing operation agree. PreferedAsymmetricAlgorithm
 * returns an explicitly set key, or else the private key of CertificateInformation's certificate.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using Lanlavik.IO;

namespace Lanlavik.Security.Cryptography.Providers
{
    /// <summary>
    /// Contexte d'utilisation de l'interface <c>IDigitalSignatureProvider</c>.
    /// </summary>
    public class DigitalSignatureProviderContext
    {
        #region Fields

        /// <summary>
        /// Caches for HashAlgorithm and HashAlgorithmObject; both start null and are filled on
        /// first successful read.
        /// </summary>
        private string _hashAlgorithm = null;
        private HashAlgorithm _hashAlgorithmObject = null;

        /// <summary>
        /// Key set through the internal setter; while null, PreferedAsymmetricAlgorithm falls back
        /// to the certificate's private key.
        /// </summary>
        private AsymmetricAlgorithm _preferedAsymmetricAlgorithm = null;

        /// <summary>
        /// Result of content detection; it stays None until the first read of ContentType.
        /// </summary>
        private FileContentTypes _contentType;

        /// <summary>
        /// True until ContentType has run detection once; the constructor sets it.
        /// </summary>
        private bool _searchNotRun;

        #endregion

        #region Properties

        /// <summary>
        /// Flux associé au fonctionnement.
        /// </summary>
        public Stream Stream
        {
            get;
            private set;
        }

        /// <summary>
        /// Information sur l'authentification.
        /// </summary>
        public CertificateInformation CertificateInformation
        {
            get;
            set;
        }

        /// <summary>
        /// Information sur l'empreinte.
        /// </summary>
        public DigitalSignatureContent DigitalSignatureContent
        {
            get;
            set;
        }

        /// <summary>
        /// Type de contenu associé au flux.
        /// </summary>
        public FileContentTypes ContentType
        {
            get
            {
                if (_searchNotRun)
                {
                    // The flag is cleared before detection, so if detection throws, later reads
                    // return None instead of retrying.
                    _searchNotRun = false;
                    try
                    {
                        _contentType = FileContentTypeHelper.GetTypeStream(Stream);
                    }
                    finally
                    {
                        // Rewinds after detection, even when it fails, so the next reader of a
                        // seekable stream starts at byte 0.
                        if (Stream.CanSeek)
                        {
                            Stream.Seek(0, SeekOrigin.Begin);
                        }
                    }
                }
                return _contentType;
            }
        }

        /// <summary>
        /// Algorythme par défaut associé au fonctionnement.
        /// </summary>
        public string HashAlgorithm
        {
            get
            {
                // Only a non-empty name is cached; with no DigitalSignatureContent this returns
                // null and tries again on the next read.
                if (string.IsNullOrEmpty(_hashAlgorithm))
                {
                    if (DigitalSignatureContent != null)
                    {
                        _hashAlgorithm = GetHashAlgorithm(DigitalSignatureContent.AlgorithmId);
                    }
                }
                return _hashAlgorithm;
            }
        }

        /// <summary>
        /// Algorythme par défaut associé au fonctionnement.
        /// </summary>
        public HashAlgorithm HashAlgorithmObject
        {
            get
            {
                // One instance is created and then returned on every later read, so all callers
                // share the same hash object.
                if (_hashAlgorithmObject == null && DigitalSignatureContent != null)
                {
                    _hashAlgorithmObject = GetHashAlgorithmObject(DigitalSignatureContent.AlgorithmId);
                }
                return _hashAlgorithmObject;
            }
        }

        /// <summary>
        /// Algorythme préféré pour le calcul de l'empreinte.
        /// </summary>
        public AsymmetricAlgorithm PreferedAsymmetricAlgorithm
        {
            get
            {
                // The fallback is not cached: each read goes back to
                // CertificateInstance.PrivateKey, and yields null when there is no certificate.
                if (_preferedAsymmetricAlgorithm == null)
                {
                    if (CertificateInformation != null && CertificateInformation.CertificateInstance != null)
                    {
                        return CertificateInformation.CertificateInstance.PrivateKey;
                    }
                    return null;
                }
                return _preferedAsymmetricAlgorithm;
            }
            internal set
            {
                _preferedAsymmetricAlgorithm = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initialise une nouvelle instance de <c>DigitalSignatureProviderContext</c>
        /// </summary>
        /// <param name="stream">Flux d'entrée.</param>
        public DigitalSignatureProviderContext(Stream stream)
        {
            // Detection is deferred until ContentType is first read, so building a context does
            // not touch the stream.
            _searchNotRun = true;
            _contentType = FileContentTypes.None;
            Stream = stream;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null id becomes Sha256, and any value without its own case falls into the Sha1 branch;
        /// for example, null gives "SHA256" and Sha384 gives "SHA384". The PDF provider passes this
        /// name to DigestUtilities and PdfPkcs7.
        /// </summary>
        private static string GetHashAlgorithm(AlgorithmId? algorithmId)
        {
            var hashAlgorithm = string.Empty;
            if (!algorithmId.HasValue)
            {
                algorithmId = AlgorithmId.Sha256;
            }

            switch(algorithmId)
            {
                case AlgorithmId.Sha256:
                    hashAlgorithm = "SHA256";
                    break;
                case AlgorithmId.Sha384:
                    hashAlgorithm = "SHA384";
                    break;
                case AlgorithmId.Sha512:
                    hashAlgorithm = "SHA512";
                    break;
                default:
                case AlgorithmId.Sha1:
                    hashAlgorithm = "SHA1";
                    break;
            }

            return hashAlgorithm;
        }

        /// <summary>
        /// Uses the same mapping as GetHashAlgorithm, so for any id the instance matches the name.
        /// For example, null gives a SHA-256 provider and an unlisted value gives SHA-1.
        /// </summary>
        private static HashAlgorithm GetHashAlgorithmObject(AlgorithmId? algorithmId)
        {
            var hashAlgorithm = default(System.Security.Cryptography.HashAlgorithm);
            if (!algorithmId.HasValue)
            {
                algorithmId = AlgorithmId.Sha256;
            }

            switch (algorithmId)
            {
                case AlgorithmId.Sha256:
                    hashAlgorithm = new SHA256CryptoServiceProvider();
                    break;
                case AlgorithmId.Sha384:
                    hashAlgorithm = new SHA384CryptoServiceProvider();
                    break;
                case AlgorithmId.Sha512:
                    hashAlgorithm = new SHA512CryptoServiceProvider();
                    break;
                default:
                case AlgorithmId.Sha1:
                    hashAlgorithm = new SHA1CryptoServiceProvider();
                    break;
            }

            return hashAlgorithm;
        }

        #endregion
    }
}
