/*
 * Groups the fixed strings used for PDF signing as static readonly fields; the private constructor
 * keeps the class from being instantiated anywhere but inside itself.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    /// <summary>
    /// Represente les constantes de fonctionnement pour la signature Pdf.
    /// </summary>
    internal sealed class PdfSignatureConstantes
    {
        #region constantes 

        internal static readonly string PdfSealingConcept = "PdfSealing";
        internal static readonly string PdfSealingJeSignExpertValue = "JeSignExpert";
        /// <summary>
        /// Held as text in GUID form; nothing in this class parses it.
        /// </summary>
        internal static readonly string PdfSealingJeSigneExpertParentId = "C68B7D27-2033-4B48-8DA3-4BA2DC6E146B";
        internal static readonly string RadicalApplication = "IW";
        internal static readonly string SecretLabel = "key";
        internal static readonly string EncryptedSecret = "ENCRYPTED_SECRET_PLACEHOLDER";

        #endregion

        /// <summary>
        /// Constructeur ceché
        /// </summary>
        private PdfSignatureConstantes()
        {
        }
    }
}
