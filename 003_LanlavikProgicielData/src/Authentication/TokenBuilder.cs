/*
 * Builds signed JSON Web Tokens that carry a client identifier, an optional database-group
 * identifier and a user login as claims. The internal overload assembles the claim list and hands
 * it to the private overload. That overload encodes the secret constant as ASCII bytes and passes
 * it to JsonWebTokenHelper, together with a fixed issuer and a lifetime of 20 minutes unless
 * another value is given.
 */
using Lanlavik.IdentityModel;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text;

namespace Lanlavik.Progiciel.Data.Authentication
{
    /// <summary>
    /// JsonWebToken builder.
    /// </summary>
    static class TokenBuilder
    {
        /// <summary>
        /// Secret token used to encrypt exchanges.
        /// </summary>
        internal const string DefaultSecret = "TOKEN_SECRET_PLACEHOLDER";

        /// <summary>
        /// Claim type names; anything reading the token must look up its claims by these exact
        /// strings.
        /// </summary>
        internal const string Claim_UserLogin = "Login";
        internal const string Claim_GroupingId = "GroupingId";
        internal const string Claim_ClientId = "ClientId";

        /// <summary>
        /// JsonWebToken generation.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="groupingId">Databases group identifier.</param>
        /// <param name="userLogin">User login.</param>
        internal static string GenerateToken(string clientId, Guid? groupingId, string userLogin)
        {
            List <System.Security.Claims.Claim> claims = new List<System.Security.Claims.Claim>();
            claims.Add(new System.Security.Claims.Claim(Claim_ClientId, clientId));
            // The GroupingId claim is left out entirely when no group is given, so a token carries
            // either two or three claims.
            if (groupingId.HasValue)
            {
                claims.Add(new System.Security.Claims.Claim(Claim_GroupingId, groupingId.Value.ToString()));
            }
            claims.Add(new System.Security.Claims.Claim(Claim_UserLogin, userLogin));
            return GenerateToken(claims);
        }


        /// <summary>
        /// JsonWebToken generation.
        /// </summary>
        /// <param name="contextClaims">Claims.</param>
        /// <param name="expireMinutes">Onitme.</param>
        private static string GenerateToken(IEnumerable<System.Security.Claims.Claim> contextClaims, int expireMinutes = 20)
        {
            Requires.NotNull(contextClaims, nameof(contextClaims));

            string issuer = "https://www.tokenissuer.example";
            byte[] secret = Encoding.ASCII.GetBytes(DefaultSecret);
            return JsonWebTokenHelper.GenerateToken(secret, "", issuer, contextClaims, expireMinutes);
        }
    }
}
