using System;
using System.Runtime.Serialization;
using System.Text;

namespace Lanlavik.Data.DocumentManagement.Scanner
{
    /// <summary>
    /// Exception declenchee lorsqu'un traitement utilise le type de pilote
    /// d'un scanner qui n'a pas ete pris en compte par le traitement.
    /// </summary>
    [Serializable]
    public class ScannerUnmanagedDriverException : InvalidOperationException
    {
        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedDriverException" />.
        /// </summary>
        public ScannerUnmanagedDriverException()
        {
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedDriverException" />.
        /// </summary>
        /// <param name="driver">Pilote impacte par l'exception.</param>
        public ScannerUnmanagedDriverException(ScannerDriver driver)
            : this(GetMessage(driver))
        {
            // The message is built by the chained constructor before this runs, so Driver is the
            // only state added here; the other constructors leave it at the enum default.
            Driver = driver;
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedDriverException" />.
        /// </summary>
        /// <param name="message">Messages d'erreur.</param>
        public ScannerUnmanagedDriverException(String message) : base(message) { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedDriverException" />.
        /// </summary>
        /// <param name="message">Message d'erreur.</param>
        /// <param name="innerException">Exception levee.</param>
        public ScannerUnmanagedDriverException(String message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ScannerUnmanagedDriverException" />.
        /// </summary>
        /// <param name="info">Les données d'objet sérialisé sur l'objet levant l'exception.</param>
        /// <param name="context">Le contexte de sérialisation.</param>
        protected ScannerUnmanagedDriverException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Propriétes

        /// <summary>
        /// Obtient le pilote impacte par l'exception.
        /// </summary>
        public ScannerDriver Driver { get; private set; }

        #endregion

        #region Méthodes

        /// <summary>
        /// Retourne le message de l'exception en fonction de l'enumeration.
        /// </summary>
        /// <param name="driver">Le type de pilote ayant genere l'exception.</param>
        /// <returns>Le message localise.</returns>
        static String GetMessage(ScannerDriver driver)
        {
            // The driver value is passed as a format argument to the localized resource, so the
            // wording depends on the resource culture and on the enum's string form.
            return FrameworkResources.Instance.GetString("DocumentManagement.Scanner.UnmanagedDriver", driver);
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
            // Driver is not written to the serialization info, so after a round trip the message
            // survives but Driver comes back as the enum default.
            base.GetObjectData(info, context);
        }

        #endregion
    }
}
