using System.Runtime.Serialization;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Gets or sets les paramètres du serveur de courier électronique pour les notifications.
    /// </summary>
    [DataContract]
    public class MailSettings
    {
        /// <summary>
        /// Plain backing fields with no validation: Port keeps 0 until set, and the password is
        /// held and serialized as given.
        /// </summary>
        private string _serverName;
        private int _port;
        private bool _useSsl;
        private bool _authenticationRequired;
        private string _authenticateUserName;
        private string _authenticatePassword;

        /// <summary>
        /// Gets or sets nom du serveur de courrier électronique.
        /// </summary>
        /// <value>Le nom du serveur de courrier électronique.</value>
        [DataMember]
        public string ServerName
        {
            get
            {
                return _serverName;
            }

            set
            {
                _serverName = value;
            }
        }

        /// <summary>
        /// Gets or sets port du serveur de courrier électronique (25 par défaut)
        /// </summary>
        /// <value>port du serveur de courrier électronique</value>
        [DataMember]
        public int Port
        {
            // Nothing here applies the default of 25 named in the summary; an unset port reads as
            // 0.
            get
            {
                return _port;
            }

            set
            {
                _port = value;
            }
        }

        /// <summary>
        /// Gets or sets une valeur indiquant si les données passe par une connecion SSL.
        /// </summary>
        /// <value>Vrai si la connexion SSL est utilisée.</value>
        [DataMember]
        public bool UseSsl
        {
            get
            {
                return _useSsl;
            }

            set
            {
                _useSsl = value;
            }
        }

        /// <summary>
        /// Gets or sets une valeur indiquant si l'authentification est requis.
        /// </summary>
        [DataMember]
        public bool AuthenticationRequired
        {
            get
            {
                return _authenticationRequired;
            }

            set
            {
                _authenticationRequired = value;
            }
        }

        /// <summary>
        /// Gets or sets le nom pour l'utilisateur du server SMTP .
        /// </summary>
        [DataMember]
        public string AuthenticateUserName
        {
            get
            {
                return _authenticateUserName;
            }

            set
            {
                _authenticateUserName = value;
            }
        }

        /// <summary>
        /// Gets or sets le mot de passe pour l'utilisateur du server SMTP .
        /// </summary>
        [DataMember]
        public string AuthenticatePassword
        {
            // Unlike SmtpServerParameters, this value is stored and returned unchanged, with no
            // encryption step.
            get
            {
                return _authenticatePassword;
            }

            set
            {
                _authenticatePassword = value;
            }
        }
    }
}
