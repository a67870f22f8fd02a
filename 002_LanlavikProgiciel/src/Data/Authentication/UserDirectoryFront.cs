using Lanlavik.Diagnostics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Lanlavik.Data;
using Lanlavik.Progiciel.Authentication;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Data.Authentication
{
	/// <summary>
	/// Class façade du UserDirectory pour pouvoir construire plusieurs décorateurs.
	/// </summary>
	public class UserDirectoryFront : UserDirectoryBase
	{
        #region Properties
        /// <summary>
		/// UserDirectory decorated
		/// </summary>
		protected UserDirectoryBase DecoratedUserDirectory { get; set; }
		#endregion
		/// <summary>
		/// Constructeur pour le userDirectory décoré par d'autres directory
		/// </summary>
		/// <param name="userDirectoryToDecorate">userDirectory à décorer</param>
		public UserDirectoryFront(UserDirectoryBase userDirectoryToDecorate)
		{
			//On vérifie que l'userDirectory à charger n'est pas nulle
			if (userDirectoryToDecorate == null)
			{
				// The trace goes out before the throw so the failure is logged even if a caller
				// swallows the exception; every member below dereferences the decorated directory,
				// so null must be rejected here.
				Trace.WriteLine("Le userDirectory à charger ne peut être enull!!", TraceLevel.Error);
				throw new Exception("Le userDirectory à charger ne peut être enull!!");
			}
			// Every member of this front forwards to this instance unchanged, so a subclass can
			// override only the calls it needs to decorate and inherit plain forwarding for the
			// rest.
			DecoratedUserDirectory = userDirectoryToDecorate;
		}

        #region Managing Domains
		/// <summary>
		/// Capability flags are forwarded as well, so callers see what the innermost decorated
		/// directory supports rather than a value fixed by this front.
		/// </summary>
		public override bool AreDomainsSupported
		{ get { return DecoratedUserDirectory.AreDomainsSupported; } }


        /// <summary>
        /// Creates the domain.
        /// </summary>
        /// <param name="domainInfo">The domain information.</param>
        /// <param name="br">The br.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override void CreateDomain(DomainDescription domainInfo, out BusinessResult br)
		{ DecoratedUserDirectory.CreateDomain(domainInfo, out br); }
		
		#endregion

		#region Managing Users

		#region Creation table utilisateur
		/// <summary>
		/// Créé un nouvel utilisateur
		/// </summary>
		/// <param name="userInfo">L'utilisateur à créer</param>
		public override Guid CreateUser(User userInfo, out BusinessResult br)
		{ return DecoratedUserDirectory.CreateUser(userInfo, out br); }
		#endregion

		#region Mise à jour info utilisateur
		/// <summary>
        /// Updates the domain.
        /// </summary>
        /// <param name="domainInfo">The domain information.</param>
        /// <param name="br">The br.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override void UpdateDomain(DomainDescription domainInfo, out BusinessResult br)
		{ DecoratedUserDirectory.UpdateDomain(domainInfo, out br); }

		/// <summary>
		/// Mise à jour les information de l'utilisateur
		/// </summary>
		/// <param name="userInfo">les information utilisateur non chiffré </param>
		public override void UpdateUser(User userInfo, out BusinessResult br)
		{ DecoratedUserDirectory.UpdateUser(userInfo, out br); }
		#endregion

		#region Mot de passe de l'utilisateur
		/// <summary>
		/// Réinitialise le mot de passe de l'utilisateur
		/// </summary>
		/// <param name="userId">Utilisateur dont le mot de passe sera changé </param>
		/// <param name="newPassword">Nouveau mot de passe de l'utilisateur, il n'est pas chiffré</param>
		public override void ResetPassword(Guid userId, string newPassword, out BusinessResult br)
		{ DecoratedUserDirectory.ResetPassword(userId, newPassword, out br); }

		/// <summary>
		/// Changement du mot de passe de l'utilisateur
		/// </summary>
		/// <param name="userId">Utilisateur dont le mot de passe sera changé </param>
		/// <param name="oldPassword">Ancien mot de passe de l'utilisateur, il n'est pas chiffré</param>
		/// <param name="newPassword">Nouveau mot de passe de l'utilisateur, il n'est pas chiffré</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ChangePassword(Guid userId, string oldPassword, string newPassword, out BusinessResult br)
		{ DecoratedUserDirectory.ChangePassword(userId, oldPassword, newPassword, out br); }
		#endregion

		#region Suppression table utilisateur
        /// <summary>
        /// Deletes the domain.
        /// </summary>
        /// <param name="br">The br.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override void DeleteDomain(int domainId, out BusinessResult br)
		{ DecoratedUserDirectory.DeleteDomain(domainId, out br); }

        /// <summary>
        /// Supprime un utilisateur
        /// </summary>
        /// <param name="userId">L'utilisateur à supprimer</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override void DeleteUser(Guid userId, out BusinessResult br)
		{ DecoratedUserDirectory.DeleteUser(userId, out br); }
        #endregion

        #region Authentication des utilisateurs
        /// <summary>
        /// Authentifie un utilisateur
        /// </summary>
        /// <param name="authenticationUserInfo">Informations sur l'utilisateur à authentifier</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override User AuthenticateUser(AuthenticationInfo authenticationUserInfo, out BusinessResult br)
        {
            // The BusinessResult comes straight from the decorated directory; this front never
            // adds to it or replaces it.
            return this.DecoratedUserDirectory.AuthenticateUser(authenticationUserInfo, out br);
        }

		#endregion
		#endregion

		#region Getters

		#region Domain
		/// <summary>
		/// Retourne les informations d'un domaine
		/// </summary>
		/// <param name="domainId">Identifiant du domaine</param>
		public override DomainDescription GetDomain(int domainId, out BusinessResult br)
		{ return DecoratedUserDirectory.GetDomain(domainId, out br); }

		/// <summary>
		/// Retourne les informations de tous les domaines
		/// </summary>
		public override IEnumerable<DomainDescription> GetDomains(out BusinessResult br)
		{
			// The sequence is returned as is; if the decorated directory evaluates it lazily,
			// enumeration happens later in the caller.
			return DecoratedUserDirectory.GetDomains(out br);
		} 
		#endregion
		#region Utilisateurs
		/// <summary>
		/// Retourne la liste des utilisateurs pour un domaine donné
		/// </summary>
		/// <param name="domainId">Id du domaine</param>
		public override IEnumerable<User> GetUsers(int domainId, out BusinessResult br)
		{ return DecoratedUserDirectory.GetUsers(domainId, out br); }

		/// <summary>
		/// Retourne la liste des utilisateurs pour un domaine donné et dont certains champs sont renseignés
		/// </summary>
		/// <param name="domainId">Id du domaine</param>
		/// <param name="filterUserInfo">filtre</param>
		public override IEnumerable<User> GetUsers(int domainId, User filterUserInfo, out BusinessResult br)
		{ return DecoratedUserDirectory.GetUsers(domainId, filterUserInfo, out br); }

		/// <summary>
		/// Retourne les informations d'un utilisateur 
		/// </summary>
		/// <param name="userId">Identifiant de l'utilisateur</param>
		public override User GetUser(Guid userId, out BusinessResult br)
		{ return DecoratedUserDirectory.GetUser(userId, out br); }

		/// <summary>
		/// Retourne les informations d'un utilisateur 
		/// </summary>
		/// <param name="domainId">Identifiant du domaine</param>
		/// <param name="userLogin">Login de l'utilisateur</param>
		public override User GetUser(int domainId, string userLogin, out BusinessResult br)
		{ return DecoratedUserDirectory.GetUser(domainId, userLogin, out br); }
		#endregion
		#endregion

		#region Listing
		/// <summary>
		/// Indique si un domaine n'a qu'un seul utilisateur.
		/// </summary>
		/// <param name="domainId">L'identifiant du domaine a interroger.</param>
		/// <param name="uniqueUser">
		/// Si l'utilisateur est unique dans le domaine, l'instance qui en contient les information.
		/// </param>
		/// <returns>
		/// Vrai si un et un seul utilisateur a été trouvé dans le domaine, faux sinon.
		/// </returns>
		public override bool HasDomainUniqueUser(int domainId, out User uniqueUser, out BusinessResult br)
		{ return DecoratedUserDirectory.HasDomainUniqueUser(domainId, out uniqueUser, out br); }
		#endregion
		#region Méthode pour sécurité applicative
		/// <summary>
		/// Métode utiliser dans le cas où la sécurité externe est active :
		/// Créé un utilisateur qui sera qualifié d'administrateur d'annuaire sans vérification externe
		/// </summary>
		/// <param name="br">The br.</param>
		public override void CreateUserDirectoryAdmin(User userDirectoryAdmin, out BusinessResult br)
		{ DecoratedUserDirectory.CreateUserDirectoryAdmin(userDirectoryAdmin, out br); }
		#endregion

        /// <summary>
        /// Indique si le décorateur est activé et actif
        /// </summary>
        public override bool UseEmbeddedSecurity
        {
            get
            {
                // Read on each access rather than cached, so a change in the decorated directory
                // shows up at once.
                return this.DecoratedUserDirectory.UseEmbeddedSecurity;
            }
        }

        #region NEW MODULES
        /// <summary>
        /// Resets the password.
        /// </summary>
        /// <param name="domainId">The domain identifier.</param>
        /// <param name="userLogin">The user login.</param>
        /// <param name="newPassword">The new password.</param>
        /// <param name="br">The br.</param>
        public override void ResetPassword(int domainId, string userLogin, string newPassword, out BusinessResult br)
        {
            // Overload keyed by domain and login instead of user id; both overloads go to the same
            // decorated instance.
            this.DecoratedUserDirectory.ResetPassword(domainId, userLogin, newPassword, out br);
        }

        /// <summary>
        /// Gets the user count.
        /// </summary>
        /// <param name="domainId">The domain identifier.</param>
        /// <param name="br">The br.</param>
        public override int GetUserCount(int domainId, out BusinessResult br)
        {
            // The count and its BusinessResult come unchanged from the decorated directory.
            return this.DecoratedUserDirectory.GetUserCount(domainId, out br);
        }
        #endregion

        #region Managing all users
        /// <summary>
        /// Gets all users.
        /// </summary>
        public override BusinessResult<IEnumerable<User>> GetAllUsers()
        {
            // Unlike most members here, this returns the result object instead of an out
            // parameter, and it is passed back without being wrapped.
            return this.DecoratedUserDirectory.GetAllUsers();
        }

	    /// <summary>
	    /// Returns a plain bool with no BusinessResult, so a failure inside the decorated directory
	    /// cannot be told apart from a false answer here.
	    /// </summary>
	    public override bool IsApplicationAdmin(Guid userId)
	    {
		    return DecoratedUserDirectory.IsApplicationAdmin(userId);
	    }

	    #endregion

		/// <summary>
		/// Lookup by UPN within one domain; the domain id and upn are passed through without any
		/// check.
		/// </summary>
		public override BusinessResult<User> GetUserByAzureUpn(int domainId, string upn)
		{
			return DecoratedUserDirectory.GetUserByAzureUpn(domainId, upn);
		}
	}
}
