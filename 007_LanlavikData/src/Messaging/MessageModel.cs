using System;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Modele de message.
    /// </summary>
    public class MessageModel
    {
        /// <summary>
        /// Gets or sets l'identifiant unique.
        /// </summary>
        [Key]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets le libelle.
        /// </summary>
        public String Label { get; set; }

        /// <summary>
        /// Gets or sets the object.
        /// </summary>
        public String Title { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the default.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is the content is in HTML format or not.
        /// </summary>
        public bool IsHtml { get; set; }
    }
}
