using System;
using System.Runtime.Serialization;
using System.Text;

namespace Lanlavik.Data.DocumentManagement.Scanner
{
    /// <summary>
    /// Exception declenchee lorsqu'un traitement utilise le format PDF
    /// d'un scanner qui n'a pas ete pris en compte par le traitement.
    /// </summary>
    [Serializable]
    public class ScannerUnmanagedPDFFormatTypeException : InvalidOperationException
    {
        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPDFFormatTypeException" />.
        /// </summary>
        public ScannerUnmanagedPDFFormatTypeException()
        {
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPDFFormatTypeException" />.
        /// </summary>
        /// <param name="formatType">Format PDF impacte par l'exception.</param>
        public ScannerUnmanagedPDFFormatTypeException(ScannerPDFFormatType formatType)
            : this(GetMessage(formatType))
        {
            // The message is built by the chained constructor before this runs, so FormatType is
            // the only state added here; the other constructors leave it at the enum default.
            FormatType = formatType;
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPDFFormatTypeException" />.
        /// </summary>
        /// <param name="message">Messages d'erreur.</param>
        public ScannerUnmanagedPDFFormatTypeException(String message) : base(message) { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPDFFormatTypeException" />.
        /// </summary>
        /// <param name="message">Message d'erreur.</param>
        /// <param name="innerException">Exception levee.</param>
        public ScannerUnmanagedPDFFormatTypeException(String message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedPDFFormatTypeException" />.
        /// </summary>
        /// <param name="info">Les données d'objet sérialisé sur l'objet levant l'exception.</param>
        /// <param name="context">Le contexte de sérialisation.</param>
        protected ScannerUnmanagedPDFFormatTypeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Propriétes

        /// <summary>
        /// Obtient le format PDF impacte par l'exception.
        /// </summary>
        public ScannerPDFFormatType FormatType { get; private set; }

        #endregion

        #region Méthodes

        /// <summary>
        /// Retourne le message de l'exception en fonction de l'enumeration.
        /// </summary>
        /// <param name="formatType">Le format PDF ayant genere l'exception.</param>
        /// <returns>Le message localise.</returns>
        static String GetMessage(ScannerPDFFormatType formatType)
        {
            // The PDF format value is passed as a format argument to the localized resource, so
            // the wording depends on the resource culture and on the enum's string form.
            return FrameworkResources.Instance.GetString("DocumentManagement.Scanner.UnmanagedPDFFormatType", formatType);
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
            // FormatType is not written to the serialization info, so after a round trip the
            // message survives but FormatType comes back as the enum default.
            base.GetObjectData(info, context);
        }

        #endregion
    }
}
