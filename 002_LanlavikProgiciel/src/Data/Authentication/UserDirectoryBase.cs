/*
 * Defines the contract a user directory implements: sign-in, user and domain lookups, and user and
 * domain maintenance, with each method reporting problems through a BusinessResult. It also
 * carries shared access control: IsAccessAllowed asks GetCurrentUser for the caller, ranks that
 * user with GetUserAccessLevel, then checks the target domain and user. Since GetCurrentUser
 * returns null unless overridden, the default caller ranks as Anonymous. GetUserCount,
 * UseEmbeddedSecurity and GetUserByAzureUpn have defaults that derived classes can replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Authentication
{
	[DataContract]
    public abstract class UserDirectoryBase
	{
		#region Feature properties
		public abstract bool AreDomainsSupported
		{
			get;
		}

		public virtual bool UseEmbeddedSecurity
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region Domains, users and groups management
		public abstract void CreateDomain(Lanlavik.Progiciel.Data.Domain.DomainDescription domainInfo, out Lanlavik.Data.BusinessResult br);

        public abstract System.Guid CreateUser(Lanlavik.Progiciel.Data.Domain.User userInfo, out Lanlavik.Data.BusinessResult br);

        public abstract void UpdateDomain(Lanlavik.Progiciel.Data.Domain.DomainDescription domainInfo, out Lanlavik.Data.BusinessResult br);

		public abstract void UpdateUser(Lanlavik.Progiciel.Data.Domain.User userInfo, out Lanlavik.Data.BusinessResult br);

		public abstract void ResetPassword(int domainId, string userLogin, string newPassword, out Lanlavik.Data.BusinessResult br);

		public abstract void ResetPassword(System.Guid userId, string newPassword, out Lanlavik.Data.BusinessResult br);

		public abstract void ChangePassword(System.Guid userId, string oldPassword, string newPassword, out Lanlavik.Data.BusinessResult br);

		public abstract void DeleteDomain(int domainId, out Lanlavik.Data.BusinessResult br);

        public abstract void DeleteUser(System.Guid userId, out Lanlavik.Data.BusinessResult br);

		/// <summary>
		/// Default count enumerates GetUsers for the domain and treats a null sequence as 0; br is
		/// whatever GetUsers set.
		/// </summary>
		virtual public int GetUserCount(int domainId, out Lanlavik.Data.BusinessResult br)
		{
			IEnumerable<Domain.User> users = GetUsers(domainId, out br);
			if (users != null)
			{
				return users.Count();
			}
			else
			{
				return 0;
			}
		}

		public abstract Lanlavik.Progiciel.Data.Domain.User AuthenticateUser(Lanlavik.Progiciel.Data.Domain.AuthenticationInfo authenticationUserInfo, out Lanlavik.Data.BusinessResult br);
		
		public abstract Lanlavik.Progiciel.Data.Domain.DomainDescription GetDomain(int domainId, out Lanlavik.Data.BusinessResult br);
		
		public abstract IEnumerable<Lanlavik.Progiciel.Data.Domain.DomainDescription> GetDomains(out Lanlavik.Data.BusinessResult br);
		
		public abstract IEnumerable<Lanlavik.Progiciel.Data.Domain.User> GetUsers(int domainId, out Lanlavik.Data.BusinessResult br);

        public abstract IEnumerable<Lanlavik.Progiciel.Data.Domain.User> GetUsers(int domainId, Lanlavik.Progiciel.Data.Domain.User filterUserInfo, out Lanlavik.Data.BusinessResult br);

        public abstract Lanlavik.Progiciel.Data.Domain.User GetUser(int domainId, string userLogin, out Lanlavik.Data.BusinessResult br);
		
		public abstract Lanlavik.Progiciel.Data.Domain.User GetUser(System.Guid userId, out Lanlavik.Data.BusinessResult br);
		
		public abstract bool HasDomainUniqueUser(int domainId, out Lanlavik.Progiciel.Data.Domain.User uniqueUser, out Lanlavik.Data.BusinessResult br);
		#endregion Domains, users and groups management

		#region access management
		public abstract void CreateUserDirectoryAdmin(Lanlavik.Progiciel.Data.Domain.User userDirectoryAdmin, out Lanlavik.Data.BusinessResult br);

        /// <summary>
        /// Returns no user and an empty result unless overridden, which makes IsAccessAllowed rank
        /// the caller as Anonymous.
        /// </summary>
        virtual protected Lanlavik.Progiciel.Data.Domain.User GetCurrentUser(out Lanlavik.Data.BusinessResult br)
        {
            br = new Lanlavik.Data.BusinessResult();
            return null;
        }

        /// <summary>
        /// Ranks a user: null is Anonymous, a root user with no domain or domain Id -1 is
        /// UserDirectoryAdmin, a root user in a real domain is DomainAdmin, and anyone else is
        /// User.
        /// </summary>
        protected AccessLevel GetUserAccessLevel(Lanlavik.Progiciel.Data.Domain.User currentUser)
		{
			if (currentUser == null)
			{
				return AccessLevel.Anonymous;
			}
			else if (currentUser.IsRoot)
			{
				if (currentUser.Domain == null || currentUser.Domain.Id == -1)
				{
					return AccessLevel.UserDirectoryAdmin;
				}
				else
				{
					return AccessLevel.DomainAdmin;
				}
			}
			else
			{
				return AccessLevel.User;
			}
		}

		public bool IsAccessAllowed(AccessLevel neededAccessLevel, out Lanlavik.Data.BusinessResult br)
		{
			return IsAccessAllowed(neededAccessLevel, -1, Guid.Empty, out br);
		}

		public bool IsAccessAllowed(AccessLevel neededAccessLevel, int targetDomainId, out Lanlavik.Data.BusinessResult br)
		{
			return IsAccessAllowed(neededAccessLevel, targetDomainId, Guid.Empty, out br);
		}

		/// <summary>
		/// Grants only when all three tests hold. The caller's level must compare &gt;= the needed
		/// AccessLevel by enum order. targetDomainId must be -1 or equal the caller's domain Id.
		/// targetUserId must be Guid.Empty or the caller's own Id. Example: a DomainAdmin of domain
		/// 4 asking for DomainAdmin on domain 5 is refused by the domain test. The short-circuit
		/// order keeps currentUser from being read when the level test already fails.
		/// </summary>
		public bool IsAccessAllowed(AccessLevel neededAccessLevel, int targetDomainId, Guid targetUserId, out Lanlavik.Data.BusinessResult br)
		{
			Domain.User currentUser = GetCurrentUser(out br);
            return ((GetUserAccessLevel(currentUser) >= neededAccessLevel) && ((targetDomainId == -1) || (currentUser.Domain != null && targetDomainId == currentUser.Domain.Id)) && ((Lanlavik.GuidHelper.IsEqual(targetUserId, Guid.Empty)) || (Lanlavik.GuidHelper.IsEqual(targetUserId, currentUser.Id))));
		}

        /// <summary>
        /// Default reports one error with code 0 and a French message saying Microsoft-account
        /// sign-in is not supported yet; directories that support it override this.
        /// </summary>
        public virtual Lanlavik.Data.BusinessResult<Domain.User> GetUserByAzureUpn(int domainId, string upn)
        {
            Lanlavik.Data.BusinessResult<Domain.User> result = new Lanlavik.Data.BusinessResult<Domain.User>();
            result.AddError(0, "L'application ne supporte pas encore l'authentification à partir d'un compte Microsoft.");
            return result;
        }


		public abstract Lanlavik.Data.BusinessResult<IEnumerable<Domain.User>> GetAllUsers();
		#endregion access management

		public abstract bool IsApplicationAdmin(Guid userId);

	}
}
