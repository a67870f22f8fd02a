using System;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Classe de base des utilisateurs de la messagerie.
    /// </summary>
    public class MessageUserBase
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [Key]
        public Guid Id { get; set; }
        
        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        public virtual string Label { get; set; }
    }
}
