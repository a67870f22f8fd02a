using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Provoquée s'il y a un problème de support du Workspace
    /// </summary>
    [Serializable]
    public class WorkSpaceNoSupportException : WorkSpaceException
    {
        /// <summary>
        /// Constructeur vide
        /// </summary>
        public WorkSpaceNoSupportException() { }

        /// <summary>
        /// Constructeur avec initialisation
        /// </summary>
        /// <param name="message">Message d'erreur de l'exception</param>
        public WorkSpaceNoSupportException(String message) : base(message) { }

        /// <summary>
        /// Constructeur avec initialisation
        /// </summary>
        /// <param name="message">Message d'erreur de l'exception</param>
        /// <param name="innerException">Exception générant celle-ci.</param>
        public WorkSpaceNoSupportException(String message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Constructeur nécessaire à la désérialisation de l'exception.
        /// </summary>
        /// <param name="serialization">Données sérialisées de l'exception.</param>
        /// <param name="context">Contexte.</param>
        protected WorkSpaceNoSupportException(SerializationInfo serialization, StreamingContext context) : base(serialization, context) { }
    }
}
