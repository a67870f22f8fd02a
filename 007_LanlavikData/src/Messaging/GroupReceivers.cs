namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Object Groupe de personnes destinataires pour un envoi de message.
    /// </summary>
    public class GroupReceivers : MessageUserBase
    {
        /// <summary>
        /// Gets the receivers.
        /// </summary>
        public ReceiverCollection Receivers
        {
            // The collection is created once and exposed read-only, so callers add and remove
            // members but can never replace the list itself.
            get { return this._receivers; }
        }

        /// <summary>
        /// Represente la liste des personnes du groupe destinataire du message.
        /// </summary>
        private readonly ReceiverCollection _receivers = new ReceiverCollection();
    }
}
