using System;
using System.Runtime.Serialization;
using System.Text;

namespace Lanlavik.Data.DocumentManagement.Scanner
{
    /// <summary>
    /// Exception declenchee lorsqu'un traitement utilise le format de fichier
    /// d'un scanner qui n'a pas ete pris en compte par le traitement.
    /// </summary>
    [Serializable]
    public class ScannerUnmanagedFileFormatException : InvalidOperationException
    {
        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedFileFormatException" />.
        /// </summary>
        public ScannerUnmanagedFileFormatException()
        {
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedFileFormatException" />.
        /// </summary>
        /// <param name="fileFormat">Format impacte par l'exception.</param>
        public ScannerUnmanagedFileFormatException(ScannerFileFormat fileFormat)
            : this(GetMessage(fileFormat))
        {
            // The message is built by the chained constructor before this runs, so FileFormat is
            // the only state added here; the other constructors leave it at the enum default.
            FileFormat = fileFormat;
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedFileFormatException" />.
        /// </summary>
        /// <param name="message">Messages d'erreur.</param>
        public ScannerUnmanagedFileFormatException(String message) : base(message) { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedFileFormatException" />.
        /// </summary>
        /// <param name="message">Message d'erreur.</param>
        /// <param name="innerException">Exception levee.</param>
        public ScannerUnmanagedFileFormatException(String message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedFileFormatException" />.
        /// </summary>
        /// <param name="info">Les données d'objet sérialisé sur l'objet levant l'exception.</param>
        /// <param name="context">Le contexte de sérialisation.</param>
        protected ScannerUnmanagedFileFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Propriétes

        /// <summary>
        /// Obtient le format impacte par l'exception.
        /// </summary>
        public ScannerFileFormat FileFormat { get; private set; }

        #endregion

        #region Méthodes


        /// <summary>
        /// Retourne le message de l'exception en fonction de l'enumeration.
        /// </summary>
        /// <param name="fileFormat">Le format ayant genere l'exception.</param>
        /// <returns>Le message localise.</returns>
        static String GetMessage(ScannerFileFormat fileFormat)
        {
            // The format value is passed as a format argument to the localized resource, so the
            // text shown depends on the current resource culture and on the enum's string form.
            return FrameworkResources.Instance.GetString("DocumentManagement.Scanner.UnmanagedFileFormat", fileFormat);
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
            // No extra state is written: FileFormat is not added to the serialization info, so
            // after a round trip the message survives but FileFormat comes back as the enum
            // default.
            base.GetObjectData(info, context);
        }

        #endregion
    }
}
