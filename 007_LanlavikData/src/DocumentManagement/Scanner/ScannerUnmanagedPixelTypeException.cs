using System;
using System.Runtime.Serialization;
using System.Text;

namespace Lanlavik.Data.DocumentManagement.Scanner
{
    /// <summary>
    /// Exception declenchee lorsqu'un traitement utilise le type de pixel
    /// d'un scanner qui n'a pas ete pris en compte par le traitement.
    /// </summary>
    [Serializable]
    public class ScannerUnmanagedPixelTypeException : InvalidOperationException
    {
        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPixelTypeException" />.
        /// </summary>
        public ScannerUnmanagedPixelTypeException()
        {
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPixelTypeException" />.
        /// </summary>
        /// <param name="pixelType">Type de pixel impacte par l'exception.</param>
        public ScannerUnmanagedPixelTypeException(ScannerPixelType pixelType)
            : this(GetMessage(pixelType))
        {
            // The message is built by the chained constructor before this runs, so PixelType is
            // the only state added here; the other constructors leave it at the enum default.
            PixelType = pixelType;
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPixelTypeException" />.
        /// </summary>
        /// <param name="message">Messages d'erreur.</param>
        public ScannerUnmanagedPixelTypeException(String message) : base(message) { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPixelTypeException" />.
        /// </summary>
        /// <param name="message">Message d'erreur.</param>
        /// <param name="innerException">Exception levee.</param>
        public ScannerUnmanagedPixelTypeException(String message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPixelTypeException" />.
        /// </summary>
        /// <param name="info">Les données d'objet sérialisé sur l'objet levant l'exception.</param>
        /// <param name="context">Le contexte de sérialisation.</param>
        protected ScannerUnmanagedPixelTypeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Propriétes

        /// <summary>
        /// Obtient le type de pixel impacte par l'exception.
        /// </summary>
        public ScannerPixelType PixelType { get; private set; }

        #endregion

        #region Méthodes

        /// <summary>
        /// Retourne le message de l'exception en fonction de l'enumeration.
        /// </summary>
        /// <param name="pixelType">Le type de pixel ayant genere l'exception.</param>
        /// <returns>Le message localise.</returns>
        static String GetMessage(ScannerPixelType pixelType)
        {
            // The pixel type is passed as a format argument to the localized resource, so the
            // wording depends on the resource culture and on the enum's string form.
            return FrameworkResources.Instance.GetString("DocumentManagement.Scanner.UnmanagedPixelType", pixelType);
        }

        /// <summary>
        /// Implémente <see cref="M:System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo,System.Runtime.Serialization.StreamingContext)" />.
        /// </summary>
        /// <param name="info">Les données d'objet sérialisé sur l'objet levant l'exception.</param>
        /// <param name="context">Le contexte de sérialisation.</param>
        /// <exception cref="System.Security.SecurityException">L'appelant n'a pas l'autorisation requise</exception>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // PixelType is not written to the serialization info, so after a round trip the
            // message survives but PixelType comes back as the enum default.
            base.GetObjectData(info, context);
        }

        #endregion
    }
}
