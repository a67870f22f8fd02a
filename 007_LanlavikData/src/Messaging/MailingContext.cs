namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Contextes de traitement de l'envoi de mail
    /// </summary>
    public class MailingContext
    {
        /// <summary>
        /// Gets or sets ChannelToUse.
        /// </summary>
        /// <value>
        /// vide si non utilise.
        /// </value>
        public MailingChannels ChannelToUse { get; set; }

        /// <summary>
        /// Gets or sets UserWebService.
        /// </summary>
        /// <value>
        /// vide si non utilise.
        /// </value>
        public string UserWebService { get; set; }

        /// <summary>
        /// Gets or sets PwdWebService.
        /// </summary>
        /// <value>
        /// vide si non utilise.
        /// </value>
        public string PwdWebService { get; set; }

        /// <summary>
        /// Gets or sets IdGroupDestSuffix: suffixe du nom du groupe de destinataires.
        /// </summary>
        /// <value>
        /// vide si non utilise.
        /// </value>
        public string IdGroupDestSuffix { get; set; }
    }
}
