using System;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Exception représentant une valeur critique non respectée au niveau des contraintes de la licence.
    /// </summary>
    [Serializable]
    public class CriticalProtectionException : Exception
    {
        /// <summary>
        /// Constructeur de l'exception <see cref="CriticalProtectionException"/>.
        /// </summary>
        /// <param name="message">Message d'erreur.</param>
        public CriticalProtectionException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructeur de l'exception <see cref="CriticalProtectionException"/>.
        /// </summary>
        public CriticalProtectionException()
        {
        }

        /// <summary>
        /// Constructeur de l'exception <see cref="CriticalProtectionException"/>.
        /// </summary>
        /// <param name="message">Message d'erreur.</param>
        /// <param name="innerException">Exception interne.</param>
        public CriticalProtectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
            
        /// <summary>
        /// Constructeur de l'exception <see cref="CriticalProtectionException"/>.
        /// </summary>
        /// <param name="info">Informations de sérialisation.</param>
        /// <param name="context">Context de sérialisation.</param>
        protected CriticalProtectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
