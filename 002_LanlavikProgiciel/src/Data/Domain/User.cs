using System;
using System.Globalization;
using System.Runtime.Serialization;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Domain
{
    using Security = Lanlavik.Security;

    /// <summary>
    /// Représente un utilisateur d'un domaine et l'information de domaine associée
    /// </summary>
    [DataContract]
    public class User
    {
        /// <summary>
        /// Process-wide switch separate from AuthenticationInfo.EncryptPassword; both must be set
        /// consistently.
        /// </summary>
        public static bool EncryptPassword = false;

        public User()
        {
        }

        public User(Guid userId, string userLogin)
        {
            this.Id = userId;
            this.Login = userLogin;
        }

        /// <summary>
        /// Domaine auquel appartient l'utilisateur
        /// </summary>
        [DataMember]
        public DomainDescription Domain { get;set; }

		/// <summary>
		/// Identifiant unique de l'utilisateur si l'info est disponible
		/// </summary>
		[DataMember, Key]
        public Guid Id { get; set; }

        /// <summary>
        /// L'identifiant de connexion de l'utilisateur
        /// </summary>
        [DataMember]
        public string Login { get; set; }

        private string _password;
        /// <summary>
        /// Mot de passe associé au login, seulement requis pour la création d'utilisateurs et leur connexion dans le mode Domain.
        /// </summary>
        [DataMember]
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                // Unlike AuthenticationInfo, null clears ClientPassword instead of storing an
                // empty secure string.
                if(value != null)
                {
                    ClientPassword = Security.SecureStringHelper.ConvertToSecureString(value);
                }
                else
                {
                    ClientPassword = null;
                }

                if (EncryptPassword)
                {
                    // With encryption on, null is hashed as empty, so Password is non-null even
                    // when set to null.
                    _password = Security.PasswordHelper.CryptPassword(value ?? string.Empty);
                }
                else
                {
                    _password = value;
                }
            }
        }

        /// <summary>
        /// Not a DataMember: the plain password never leaves the process through serialization.
        /// </summary>
        public System.Security.SecureString ClientPassword { get; set; }

        /// <summary>
        /// Prénom de l'utilisateur
        /// </summary>
        [DataMember]
        public string FirstName { get; set; }

        /// <summary>
        /// Nom de l'utilisateur
        /// </summary>
        [DataMember]
        public string LastName { get; set; }

        /// <summary>
        /// Email de l'utilisateur
        /// </summary>
        [DataMember]
        public string Email { get; set; }

        /// <summary>
        /// Utilisateur root
        /// </summary>
        [DataMember]
        public bool IsRoot { get; set; }

		/// <summary>
        /// Utilisateur Administrateur
        /// </summary>
        [DataMember]
        public bool IsApplicationAdmin { get; set; }

		/// <summary>
        /// ClientId
        /// </summary>
        [DataMember]
        public string ClientId { get; set; }

        public override string ToString()
        {
            // -1 shows when there is no domain, matching the default DomainId elsewhere.
            return "UserInfo: DomainId=" + (this.Domain == null ? -1 : this.Domain.Id).ToString(CultureInfo.InvariantCulture)
                                                   + " UserId=" + this.Id.ToString()
                                                   + " UserLogin=" + this.Login;
        }

        internal bool IsEmpty()
        {
            // Id, names and the password are ignored, so a user that has only an Id still counts
            // as empty.
            return Domain == null && Login == null && Email == null && ClientId == null;
        }
    }
}
