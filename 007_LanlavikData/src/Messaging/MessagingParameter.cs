using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security;

namespace Lanlavik.Data.Messaging
{
    /// <summary>
    /// Parametres de la messagerie
    /// </summary>
    [DataContract]
    public class MessagingParameter
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [Key]
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets le type de compte.
        /// </summary>
        [DataMember]
        public AccountType AccountType { get; set; }

        /// <summary>
        /// Gets ou sets le prestateur de service de messagerie.
        /// </summary>
        [DataMember]
        public Guid MessagingProvider { get; set; }

        /// <summary>
        /// Gets ou sets le nom du compte.
        /// </summary>
        [DataMember]
        public String AccountName { get; set; }

        /// <summary>
        /// Gets ou sets l'adresse email du compte.
        /// </summary>
        [DataMember]
        public String AccountAddress { get; set; }

        /// <summary>
        /// Gets ou sets le mot de passe du compte email.
        /// </summary>
        [DataMember]
        public SecureString AccountPassword { get; set; }

        /// <summary>
        /// Gets ou sets l'adresse web du serveur SMTP pour l'envoi des messages.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SMTP")]
        [DataMember]
        public String SmtpServerAddress { get; set; }

        /// <summary>
        /// Gets ou sets le securité gerer pour la communication client/Serveur.
        /// </summary>
        [DataMember]
        public SecurityType SecurityType { get; set; }

        /// <summary>
        /// Gets ou sets le port de communication du serveur.
        /// </summary>
        [DataMember]
        public int ServerPort { get; set; }

        /// <summary>
        /// Gets ou sets un authentification est requise pour l'accès de la messagerie serveur.
        /// </summary>
        [DataMember]
        public bool AuthenticationRequired { get; set; }

        /// <summary>
        /// Gets ou sets le nom d'utilisateur pour l'accès messagerie au serveur.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Gets ou sets le mot de passe d'utilisateur.
        /// </summary>
        [DataMember]
        public SecureString UserPassword { get; set; }

        /// <summary>
        /// Gets or sets if display messaging windows.
        /// </summary>
        [DataMember]
        public bool DisplayMessagingWindows { get; set; }

        /// <summary>
        /// Gets or sets the name of the messaging client.        
        /// </summary>
        [DataMember]
        public string MessagingClient { get; set; }
    }
}
