using System;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Pièce jointe à insérer au message
    /// </summary>
    public class MessageAttachment
    {
        /// <summary>
        /// Nom de la pièce jointe
        /// </summary>
        public String Label { get; set; }

        /// <summary>
        /// Le path – chemin du fichier de la pièce jointe.
        /// </summary>
        [Key]
        public String Path { get; set; }
    }
}
