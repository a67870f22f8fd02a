using System;
using System.Collections.ObjectModel;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Object Message
    /// </summary>
    public class Message : TextOrHtmlContentElement
    {
        /// <summary>
        /// Expéditeur du message
        /// </summary>
        public Sender Sender { get; set; }

        /// <summary>
        /// Liste des Destinataires Principaux
        /// </summary>
        public ReceiverCollection To { get; private set; }

        /// <summary>
        /// Liste des Destinataires en copies
        /// </summary>
        public ReceiverCollection CarbonCopy { get; private set; }

        /// <summary>
        /// Liste des Destinataires en copies cachées
        /// </summary>
        public ReceiverCollection BlindCarbonCopy { get; private set; }

        /// <summary>
        /// Titre du message
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Liste de Pièces jointes
        /// </summary>
        public Collection<MessageAttachment> Attachment { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="Message"/> class.
        /// </summary>
        public Message()
        {
            // Every collection starts empty rather than null, so the validators never see null
            // lists for a message built with this constructor.
            To = new ReceiverCollection();
            CarbonCopy = new ReceiverCollection();
            BlindCarbonCopy = new ReceiverCollection();
            Attachment = new Collection<MessageAttachment>();

            // The text fields start as empty strings rather than null.
            Title = string.Empty;
            ContentHtml = string.Empty;
            ContentText = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Message"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        public Message(Sender sender)
            : this()
        {
            Sender = sender;
        }
    }
}
