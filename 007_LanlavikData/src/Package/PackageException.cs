#region Directives
using System;
using System.Runtime.Serialization; 
#endregion
namespace Lanlavik.Data.Package
{
	/// <summary>
    /// The exception released by the operations on a package.
	/// </summary>
    [Serializable]
    public class PackageException : Exception
    {
        // Etablissement du formateur pour la sérialisation
        /// <summary>
        /// Retourne l'objet de sérialisation
        /// </summary>
        /// <param name="info">Objet de sérialisation contenant toutes les informations actuelles de l'ojet de sérialisation</param>
        /// <param name="context">Informations de contexte sur la source pour la destination.</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
 	        // Only forwards to the base, since there is no extra state to store.
 	        base.GetObjectData(info, context);
        }

        #region Constructeurs
        /// <summary>
        /// Constructeur du serializer
        /// </summary>
        /// <param name="info">Objet de sérialisation contenant toutes les informations actuelles de l'objet de sérialisation</param>
        /// <param name="context">Informations de contexte sur la source pour la destination.</param>
        protected PackageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructeur de la classe PackageException
        /// </summary>
        /// <param name="message">Message de l'exception</param>
        /// <param name="innerException">Exception interne</param>
        public PackageException(string message, Exception innerException) : base(message, innerException)
        {
            // Nothing
        }

        /// <summary>
        /// Constructeur de la classe PackageException
        /// </summary>
        /// <param name="message">Message de l'exception</param>
        public PackageException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructeur de la classe PackageException
        /// </summary>
        public PackageException()
        {
        }
        #endregion // Constructeurs
    }
}
