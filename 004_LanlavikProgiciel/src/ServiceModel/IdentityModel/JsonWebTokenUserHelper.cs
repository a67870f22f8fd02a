/*
 * Maps a User to JSON web token claims and back. BuildClaims always writes the root flag, the
 * admin flag and the Id. It adds the text fields and the domain name only when they are non-null,
 * and adds the domain id whenever a domain exists. ReadUser starts from an empty User and passes
 * each claim through FillUser, which sets the matching property and ignores unknown claim types.
 * Context claims in the same token are therefore skipped, except those that share a name with a
 * user claim.
 */
using Lanlavik.IdentityModel;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.ServiceModel.Description;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Claims;

namespace Lanlavik.Progiciel.ServiceModel.IdentityModel
{
    internal static class JsonWebTokenUserHelper
	{
        #region public constants

        public const string Claim_UserIsRoot = "IsRoot";
        public const string Claim_UserIsApplicationAdmin = "IsApplicationAdmin";
        public const string Claim_UserClientId = "UserClientId";
        public const string Claim_UserEmail = "Email";
        public const string Claim_UserFirstName = "FirstName";
        public const string Claim_UserLastName = "LastName";
        public const string Claim_UserLogin = "Login";
        public const string Claim_UserDomainName = "DomainName";
        public const string Claim_UserDomainId = "DomainId";
        public const string Claim_UserId = "Id";

		#endregion public constants
        
		public static User ReadUser(string token)
		{
		    var user = new User();
			foreach (Claim claim in JsonWebTokenHelper.ReadClaims(token))
                user = FillUser(user, claim);
            return user;
		}
        
		internal static IEnumerable<Claim> BuildClaims(User user)
		{
		    // bool.ToString writes "True" or "False", which Convert.ToBoolean in FillUser parses
		    // back.
		    var claims = new List<Claim>
		    {
		        new Claim(Claim_UserIsRoot, user.IsRoot.ToString()),
		        new Claim(Claim_UserIsApplicationAdmin, user.IsApplicationAdmin.ToString())
		    };

		    if (user.ClientId != null) claims.Add(new Claim(Claim_UserClientId, user.ClientId));
		    if (user.Email != null) claims.Add(new Claim(Claim_UserEmail, user.Email));
		    if (user.FirstName != null) claims.Add(new Claim(Claim_UserFirstName, user.FirstName));
		    if (user.LastName != null) claims.Add(new Claim(Claim_UserLastName, user.LastName));
		    if (user.Login != null) claims.Add(new Claim(Claim_UserLogin, user.Login));
        
		    if (user.Domain != null)
		    {
		        if (user.Domain.Name != null)
		            claims.Add(new Claim(Claim_UserDomainName, user.Domain.Name));
                // The domain id is written with the invariant culture to match the invariant parse
                // in FillUser and in the context reader.
                claims.Add(new Claim(Claim_UserDomainId, user.Domain.Id.ToString(CultureInfo.InvariantCulture)));
		    }

            // The Guid string written here matches the Guid constructor used when reading; a token
            // whose "Id" claim is not a Guid makes ReadUser throw.
            claims.Add(new Claim(Claim_UserId, user.Id.ToString()));
            return claims;
		}



		#region private methods
		private static User FillUser(User user, Claim claim)
		{
			switch (claim.Type)
			{
				case Claim_UserLastName:
					user.LastName = claim.Value;
					break;
				case Claim_UserFirstName:
					user.FirstName = claim.Value;
					break;
				case Claim_UserDomainId:
					// The domain id and domain name can arrive in either order, so whichever comes
					// first creates the domain description.
					if (user.Domain == null) user.Domain = new DomainDescription();
					user.Domain.Id = Convert.ToInt32(claim.Value, CultureInfo.InvariantCulture);
					break;
				case Claim_UserDomainName:
                    if (user.Domain == null) user.Domain = new DomainDescription();
					user.Domain.Name = claim.Value;
					break;
				case Claim_UserClientId:
					user.ClientId = claim.Value;
					break;
				case Claim_UserEmail:
					user.Email = claim.Value;
					break;
				case Claim_UserId:
					user.Id = new Guid(claim.Value);
					break;
				case Claim_UserIsRoot:
					user.IsRoot = Convert.ToBoolean(claim.Value, CultureInfo.InvariantCulture);
					break;
				case Claim_UserIsApplicationAdmin:
					user.IsApplicationAdmin = Convert.ToBoolean(claim.Value, CultureInfo.InvariantCulture);
					break;
				case Claim_UserLogin:
					user.Login = claim.Value;
					break;
			}
			return user;
		}
		#endregion private methods
	}
}
