using System;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Donnees pour l'affichage des parametres de la messagerie.
    /// </summary>
    internal class MessagingParameterDisplaySettings
    {
        /// <summary>
        /// Gets or sets Id des parametres du compte messagerie.
        /// </summary>
        public Guid MessagingParameterId { get; set; }

        /// <summary>
        /// Gets or sets Indique si l'utilisateur peut modifier ou calquer le compte sur la session LANLAVIK.
        /// </summary>
        public bool IsMessagingParameterModificationAuthorized { get; set; }
    }
}
