using System;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Modele de signature pouvant etre un texte ou du code Html.
    /// </summary>
    public class MessageSignature : TextOrHtmlContentElement
    {
        /// <summary>
        ///Gets or sets l' Identifiant du modele.
        /// </summary>
        [Key]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets le libelle du modele.
        /// </summary>
        public String Label { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the default.
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
