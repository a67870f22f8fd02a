/*
 * Converts between a JSON web token and a client context. ReadClientContext copies each known
 * claim type into a new ClientContext and ignores unknown ones. It then reads the whole token
 * again as a User and attaches it only when that user is not empty. BuildClaims goes the other way
 * and turns five context values into claims through AddClaim, but writes no user id claim.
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
	internal static class JsonWebTokenContextHelper 
	{
        #region public constants

        public const string Claim_ClientContextClientId = "ClientId";
        public const string Claim_ClientContextDomainId = "DomainId";
        public const string Claim_ClientContextDataSetLabel = "DataSetLabel";
        public const string Claim_ClientContextDataBaseName = "BDName";
        public const string Claim_ClientContextRadicalAppli = "Radical";
        public const string Claim_ClientContextUserId = "Id";

		#endregion public constants

		public static ClientContext ReadClientContext(string token)
		{
            ClientContext clientContext = new ClientContext();
			foreach (Claim claim in JsonWebTokenHelper.ReadClaims(token))
			{
				switch (claim.Type)
				{
					case Claim_ClientContextClientId:
						clientContext.ClientId = claim.Value;
						break;
					case Claim_ClientContextDomainId:
						// The value is parsed with the invariant culture, so "42" becomes 42; a
						// non-numeric value makes Convert throw and aborts the whole read.
						clientContext.DomainId = Convert.ToInt32(claim.Value, CultureInfo.InvariantCulture);
						break;
					case Claim_ClientContextDataSetLabel:
						clientContext.DataSetLabel = claim.Value;
						break;
					case Claim_ClientContextDataBaseName:
						clientContext.DataBaseName = claim.Value;
						break;
					case Claim_ClientContextRadicalAppli:
						clientContext.RadicalApplication = claim.Value;
						break;
					// JsonWebTokenUserHelper parses the same "Id" claim as a Guid, so this claim
					// must hold a Guid string for the ReadUser call below to succeed.
					case Claim_ClientContextUserId:
                        //on est dans le cadre d'une authentification Jwt, cela correspont au Login User
                        clientContext.UserId = claim.Value;
						break;
				}
			}
			// The claims are read a second time here, so the DomainId claim feeds both the context
			// and the user's domain.
			var authenticatedUser = JsonWebTokenUserHelper.ReadUser(token);
	        if (!authenticatedUser.IsEmpty())
                clientContext.AuthenticatedUser = authenticatedUser;
            return clientContext;
		}


		internal static IEnumerable<Claim> BuildClaims(ContextBase context)
		{
		    var claims = new List<Claim>();

            AddClaim(Claim_ClientContextDomainId, context, claims);
            AddClaim(Claim_ClientContextClientId, context, claims);
            AddClaim(Claim_ClientContextDataSetLabel, context, claims);
            AddClaim(Claim_ClientContextDataBaseName, context, claims);
            AddClaim(Claim_ClientContextRadicalAppli, context, claims);

			return claims;
		}

		/// <summary>
		/// The claim name doubles as the context property key, and a null value adds no claim.
		/// </summary>
		private static void AddClaim(string key, ContextBase context, List<Claim> list)
		{
		    string value = context.GetValueProperties(key);
            if (value != null)
			    list.Add(new Claim(key, value));
		}


	}
}
