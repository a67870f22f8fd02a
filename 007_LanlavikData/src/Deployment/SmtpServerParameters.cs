using System;
using System.Runtime.Serialization;
using Lanlavik.Security.Cryptography;

namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Gets or sets les paramètres du serveur de courier électronique pour les notifications.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SmtpServerParameters
    {
        /// <summary>
        /// Unlike MailSettings, the user name and password are encrypted on set and decrypted on
        /// get, so only ciphertext is serialized.
        /// </summary>
        private bool _authenticationRequired;
        private int _port;
        private string _serverName;
        private bool _useSsl;

        /// <summary>
        /// Gets or sets a value indicating whether l'authentification est requis.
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
        /// Gets or sets mot de passe pour l'utilisateur du server SMTP .
        /// </summary>
        [DataMember]
        private string _authenticatePassword;

        /// <summary>
        /// Gets or sets mot de passe pour l'utilisateur du server SMTP .
        /// </summary>
        public string AuthenticatePassword
        {
            get
            {
                // A null or empty stored value reads back as an empty string, not null.
                if (!string.IsNullOrEmpty(_authenticatePassword))
                {
                    return SymetricCryptography.DecryptString(_authenticatePassword);
                }
                else
                {
                    return string.Empty;
                }
            }

            set
            {
                _authenticatePassword = value;
                // Setting null stores null, which then reads back as empty; an empty string is
                // still passed to EncryptString.
                if (_authenticatePassword != null)
                {
                    _authenticatePassword = SymetricCryptography.EncryptString(_authenticatePassword);
                }
            }
        }

        /// <summary>
        /// Gets or sets nom pour l'utilisateur du server SMTP .
        /// </summary>
        [DataMember]
        private string _authenticateUserName;

        /// <summary>
        /// Gets or sets nom pour l'utilisateur du server SMTP .
        /// </summary>
        public string AuthenticateUserName
        {
            get
            {
                if (!string.IsNullOrEmpty(_authenticateUserName))
                {
                    return SymetricCryptography.DecryptString(_authenticateUserName);
                }
                else
                {
                    return string.Empty;
                }
            }

            set
            {
                _authenticateUserName = value;
                // Same rule as the password: null stays null, and any other value is stored
                // encrypted.
                if (_authenticateUserName != null)
                {
                    _authenticateUserName = SymetricCryptography.EncryptString(_authenticateUserName);
                }
            }
        }

        /// <summary>
        /// Gets or sets port du serveur de courrier électronique (25 par défaut).
        /// </summary>
        [DataMember]
        public int Port
        {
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
    }
}
