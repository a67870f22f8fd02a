using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using Lanlavik.IO;

namespace Lanlavik.Security.Cryptography.Providers
{
    /// <summary>
    /// Petit fournisseur de signatures numériques pour le format xml.
    /// </summary>
    internal sealed class XmlDigitalSignatureProvider : IDigitalSignatureProvider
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
            if (providerContext == null) { return false; }
            // Only XML content is accepted here; every other operation of this provider except the
            // certificate check throws NotSupportedException.
            return (FileContentTypes.Xml == providerContext.ContentType);
        }

        /// <summary>
        /// Obtient les propriétés d'un fichier.
        /// </summary>
        /// <param name="providerContext">Context de traitement de signature</param>
        /// <returns>Description du fichier ainsi obtenu.</returns>
        public FileDescriptions GetFileDescriptions(DigitalSignatureProviderContext providerContext)
        {
            if (providerContext == null)
            {
                // A null context is reported as ArgumentNullException before the unsupported
                // operation, so callers see the argument error first.
                throw new ArgumentNullException("providerContext", CertificateException.GetMessage("IO.Security.Certificate.NoAnalyseWithoutContext"));
            }

            throw new NotSupportedException();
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
                // Null context is checked first; any non-null context then gets
                // NotSupportedException.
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
            if (providerContext == null)
            {
                // Null context is checked first; any non-null context then gets
                // NotSupportedException.
                throw new ArgumentNullException("providerContext", CertificateException.GetMessage("IO.Security.Certificate.NoSignWithoutContext"));
            }

            throw new NotSupportedException();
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
            // Integrity checks are not available for this format.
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
            // A null certificate is rejected here without reaching the shared framework check.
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
            // Signature extraction is not available for this format.
            throw new NotSupportedException();
        }

        #endregion
    }
}
