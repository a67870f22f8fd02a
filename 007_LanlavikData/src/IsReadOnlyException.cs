using System;
using System.Runtime.Serialization;

namespace Lanlavik.Data
{
    /// <summary>
    /// Exception représentant une altération d'un object ReadOnly (dont l'état peut
    /// être sauvegardé)
    /// </summary>
    [Serializable()]
    public class IsReadOnlyException : Exception
    {
        /// <summary>
        /// Constructeur par défaut.
        /// </summary>
        public IsReadOnlyException() : base() { }

        /// <summary>
        /// Constructeur initialisant le message.
        /// </summary>
        /// <param name="message">Message.</param>
        public IsReadOnlyException(string message) : base(message) { }

        /// <summary>
        /// Constructeur permettant la sérialisation.
        /// </summary>
        /// <param name="info">Informations de sérialisation.</param>
        /// <param name="context">Contexte de la sérialisation</param>
        protected IsReadOnlyException(SerializationInfo info, StreamingContext context)
          : base(info, context) { }

        /// <summary>
        /// Constructeur initialisant le message et l'exception interne.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Exception interne</param>
        public IsReadOnlyException(string message, Exception innerException)
          : base(message, innerException) { }
    }
}
