namespace Lanlavik.Security.Cryptography.Providers
{
    using Lanlavik.IO;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Interface des fournisseurs de signature
    /// </summary>
    public interface IDigitalSignatureProvider
    {
        /// <summary>
        /// Opérable en stream ?
        /// </summary>
        bool IsStreamOperableOnProvider(DigitalSignatureProviderContext providerContext);

        /// <summary>
        /// Récupérer les descriptions des fichiers
        /// </summary>
        FileDescriptions GetFileDescriptions(DigitalSignatureProviderContext providerContext);

        /// <summary>
        /// Générer une signature
        /// </summary>
        DigitalSignature GenerateSign(DigitalSignatureProviderContext providerContext);

        /// <summary>
        /// Signer un stream avec un paramétrage défini
        /// </summary>
        void Sign(DigitalSignatureProviderContext providerContext);

        /// <summary>
        ///  Vérifier l'intégrité
        /// </summary>
        bool VerifyIntegrity(System.IO.Stream stream);

        /// <summary>
        /// Checks the certificate through the signed stream itself; the overload below checks a
        /// certificate already in hand, with no stream involved.
        /// </summary>
        bool VerifyCertificate(System.IO.Stream stream);

        /// <summary>
        /// Takes the certificate directly, so callers can check it before or apart from any stream.
        /// </summary>
        bool VerifyCertificate(X509Certificate2 certificate);

        /// <summary>
        /// Returns a collection, so one stream may carry several signatures.
        /// </summary>
        DigitalSignatureCollection ExtractDigitalSignature(System.IO.Stream stream);
    }
}
