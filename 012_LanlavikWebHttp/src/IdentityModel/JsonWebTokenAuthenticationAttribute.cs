/*
 * Web API authentication filter that requires a Bearer JSON Web Token on every action not marked
 * AllowAnonymous. AuthenticateAsync runs first and does one of three things: it leaves the request
 * untouched, sets the principal from the validated token, or sets an error result that
 * short-circuits with a 401. ChallengeAsync runs afterwards and wraps the result that was
 * produced, so that a 401 carries a Bearer WWW-Authenticate header, with the Realm when one is
 * set.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Filters;
using Lanlavik.IdentityModel;
using Lanlavik.Web.Http.Controllers;

namespace Lanlavik.Web.Http.IdentityModel
{
    /// <summary>
    /// Filtre pour autoriser l'accès à la API seulemnet pour les personnes authentifiées avec un JWT Token.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class JsonWebTokenAuthenticationAttribute : Attribute, IAuthenticationFilter
    {
        /// <summary>
        /// Realm.
        /// </summary>
        /// <remarks>
        /// La propriété <see cref="JsonWebTokenAuthenticationAttribute.Realm"/> 
        /// peut être utilisée par le client, afin de déterminer soit le niveau de 
        /// protection pour une ressource, soit le client doit choisir d'avoir 
        /// une autre autorisation.
        /// </remarks>
        public string Realm { get; set; }

        /// <summary>
        /// Returning false allows only one instance of this filter per scope.
        /// </summary>
        bool IFilter.AllowMultiple
        {
            get { return false; }
        }

        async Task IAuthenticationFilter.AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            HttpRequestMessage request = context.Request;
            AuthenticationHeaderValue authorization = request.Headers.Authorization;

            // The anonymous check comes before any header inspection, so an AllowAnonymous action
            // accepts a missing or malformed Authorization header.
            if (context.ActionContext.ActionDescriptor.AllowAnonymous())
            {
                return;
            }

            if (authorization == null)
            {
                context.ErrorResult = new AuthenticationFailureResult("Missing Authorization header", request);
                return;
            }

            // The comparison is ordinal and therefore case-sensitive: 'Bearer xyz' passes, while
            // 'bearer xyz' fails with 'Invalid Scheme'.
            if (!string.Equals(authorization.Scheme, "Bearer", StringComparison.Ordinal))
            {
                context.ErrorResult = new AuthenticationFailureResult("Invalid Scheme", request);
                return;
            }

            if (string.IsNullOrEmpty(authorization.Parameter))
            {
                context.ErrorResult = new AuthenticationFailureResult("Missing Jwt Token", request);
                return;
            }

            string token = authorization.Parameter;
            IPrincipal principal = await AuthenticateJwtToken(token);

            // A null principal from validation is the only sign of a bad token here. On failure
            // context.Principal stays unset, so the request remains unauthenticated.
            if (principal == null)
            {
                context.ErrorResult = new AuthenticationFailureResult("Invalid token", request);
            }
            else
            {
                context.Principal = principal;
            }
        }

        Task IAuthenticationFilter.ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            Challenge(context);
            return Task.FromResult(0);
        }

        // Private methods
        // --------------------------------
        private static Task<IPrincipal> AuthenticateJwtToken(string token)
        {
            // Validation is synchronous; its result is only wrapped in a completed task to fit the
            // awaited call.
            return Task.FromResult<IPrincipal>(JsonWebTokenManager.ValidateToken(token));
        }

        private void Challenge(HttpAuthenticationChallengeContext context)
        {
            string parameter = null;

            // With Realm 'orders' the parameter becomes realm="orders" and the header reads Bearer
            // realm="orders". A null or empty Realm sends plain Bearer.
            if (false == string.IsNullOrEmpty(Realm))
            {
                parameter = "realm=\"" + Realm + "\"";
            }

            context.ChallengeWith("Bearer", parameter);
        }
    }
}
