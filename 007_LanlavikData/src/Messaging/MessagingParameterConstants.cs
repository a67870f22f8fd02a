namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Définit les constantes des propriétés des paramètres de la messagerie.
    /// </summary>
    internal static class MessagingParameterConstants
    {
        /// <summary>
        /// Nom de la propriété AccountAdress de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string AccountAdress = "AccountAdress";
        /// <summary>
        /// Nom de la propriété AccountName de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string AccountName = "AccountName";
        /// <summary>
        /// Nom de la propriété AccountPassword de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string AccountPassword = "AccountPassword";
        /// <summary>
        /// Nom de la propriété AccountType de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string AccountType = "AccountType";
        /// <summary>
        /// Nom de la propriété AuthenticationRequired de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string AuthenticationRequired = "AuthenticationRequired";
        /// <summary>
        /// Nom de la propriété DisplayMessagingWindows de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string DisplayMessagingWindows = "DisplayMessagingWindows";
        /// <summary>
        /// Nom de la propriété MessagingClient de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string MessagingClient = "MessagingClient";
        /// <summary>
        /// Nom de la propriété MessagingProvider de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string MessagingProvider = "MessagingProvider";
        /// <summary>
        /// Nom de la propriété SecurityType de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string SecurityType = "SecurityType";
        /// <summary>
        /// Nom de la propriété ServerPort de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string ServerPort = "ServerPort";
        /// <summary>
        /// Nom de la propriété SmtpServerAddress de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string SmtpServerAddress = "SmtpServerAddress";
        /// <summary>
        /// Nom de la propriété UserName de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string UserName = "UserName";
        /// <summary>
        /// Nom de la propriété UserPassword de <see cref="Lanlavik.Data.Messaging.MessagingParameter"/>.
        /// </summary>
        public static readonly string UserPassword = "UserPassword";
    }
}
