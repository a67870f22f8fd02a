namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Represente un contenu de message par type.
    /// </summary>
    public class ContentMessage
    {
        /// <summary>
        /// Gets or sets l'identifiant de type du contenu du message.
        /// </summary>
        public MailingChannels ContentType { get; set; }

        /// <summary>
        /// Gets or sets le contenu du message.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Initialize une nouvelle instance de la classe <see cref="ContentMessage"/>
        /// avec le type du contenu du message et le contenu.
        /// </summary>
        /// <param name="channel">Le type du contenu du message.</param>
        /// <param name="contentMessage">Le contenu du message.</param>
        public ContentMessage(MailingChannels channel, string contentMessage)
        {
            // ContentType says which channel the content is for; both values are stored as given,
            // with no null or empty check.
            ContentType = channel;
            Content = contentMessage;
        }
    }
}
