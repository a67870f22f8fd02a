/*
 * Issues and verifies HMAC-SHA256 signed JSON web tokens. GenerateToken records each distinct
 * signing secret in a per-instance list, and Validate builds its accepted keys from that list, so
 * a token passes only on a manager instance that has itself generated a token with the same
 * secret. JsonWebTokenHelper holds one shared manager that its static members and the static
 * ValidateToken forward to.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using Microsoft.IdentityModel.Tokens;

namespace Lanlavik.IdentityModel
{
    /// <summary>
    /// Makes and checks the JSON web tokens (HMAC-SHA256). A token is valid when it is signed with one of the
    /// secrets this manager signed tokens with, and is not expired.
    /// </summary>
    public class JsonWebTokenManager
    {
        /// <summary>
        /// Locked on every access, so generating and validating on different threads see a
        /// consistent list.
        /// </summary>
        private readonly List<byte[]> _secrets = new List<byte[]>();

        static JsonWebTokenManager()
        {
            // The application signs with the secrets it has, shorter than the 256 bits newer IdentityModel versions ask.
            AppContext.SetSwitch("Switch.Microsoft.IdentityModel.UnsafeRelaxHmacKeySizeValidation", true);
        }

        public virtual string GenerateToken(byte[] secret, string audience, string issuer, IEnumerable<Claim> claims, int expireMinutes)
        {
            Requires.NotNull(secret, nameof(secret));
            lock (_secrets)
            {
                // SequenceEqual compares contents, so two calls with equal secrets in different
                // arrays keep a single entry.
                if (!_secrets.Any(known => known.SequenceEqual(secret)))
                {
                    _secrets.Add(secret);
                }
            }

            var handler = new JwtSecurityTokenHandler();
            // A null claims list gives a token with no subject claims, an empty audience or issuer
            // becomes null so the token carries no such claim, and expireMinutes 30 sets the
            // expiry 30 minutes after the current UTC time while a negative value yields a token
            // that already fails Validate.
            var descriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims ?? Enumerable.Empty<Claim>()),
                Audience = string.IsNullOrEmpty(audience) ? null : audience,
                Issuer = string.IsNullOrEmpty(issuer) ? null : issuer,
                Expires = DateTime.UtcNow.AddMinutes(expireMinutes),
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(secret), SecurityAlgorithms.HmacSha256Signature),
            };
            return handler.WriteToken(handler.CreateToken(descriptor));
        }

        /// <summary>
        /// The claims of the token, without checking it (empty for a text that is no token).
        /// </summary>
        public virtual IEnumerable<Claim> ReadClaims(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            // Empty text or text not in token form gives no claims instead of an exception.
            if (string.IsNullOrEmpty(token) || !handler.CanReadToken(token))
            {
                return Enumerable.Empty<Claim>();
            }

            return handler.ReadJwtToken(token).Claims;
        }

        public virtual bool IsTokenValid(string token)
        {
            return Validate(token) != null;
        }

        /// <summary>
        /// The principal of a valid token; null otherwise.
        /// </summary>
        public static IPrincipal ValidateToken(string token)
        {
            // Goes through the manager registered at the time of the call, so a subclass
            // registered with RegisterTokenManager decides the outcome.
            return JsonWebTokenHelper.Manager.Validate(token);
        }

        protected virtual ClaimsPrincipal Validate(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            if (string.IsNullOrEmpty(token) || !handler.CanReadToken(token))
            {
                return null;
            }

            List<SecurityKey> keys;
            lock (_secrets)
            {
                // The keys are copied out under the lock so that the validation itself runs
                // without holding it.
                keys = _secrets.Select(secret => (SecurityKey)new SymmetricSecurityKey(secret)).ToList();
            }

            // Issuer and audience are not checked, so only the signature and the lifetime decide;
            // with ClockSkew zero a token is rejected as soon as its expiry passes.
            var parameters = new TokenValidationParameters
            {
                IssuerSigningKeys = keys,
                ValidateIssuer = false,
                ValidateAudience = false,
                ValidateLifetime = true,
                ClockSkew = TimeSpan.Zero,
            };
            // Signature, lifetime and malformed-input failures end as a verbose trace and null;
            // any other exception reaches the caller.
            try
            {
                SecurityToken validated;
                return handler.ValidateToken(token, parameters, out validated);
            }
            catch (Exception exception) when (exception is SecurityTokenException || exception is ArgumentException)
            {
                Diagnostics.Trace.WriteLine("JsonWebTokenManager: invalid token (" + exception.Message + ")", Diagnostics.TraceLevel.Verbose);
                return null;
            }
        }
    }

    /// <summary>
    /// The token manager of the application (replaceable for special client needs).
    /// </summary>
    public static class JsonWebTokenHelper
    {
        /// <summary>
        /// Starts as a plain manager; RegisterTokenManager replaces it for every later call.
        /// </summary>
        private static JsonWebTokenManager _manager = new JsonWebTokenManager();

        public static JsonWebTokenManager Manager
        {
            get { return _manager; }
        }

        public static void RegisterTokenManager(JsonWebTokenManager manager)
        {
            Requires.NotNull(manager, nameof(manager));
            // Secrets recorded by the previous manager stay with it, so the new one accepts only
            // tokens signed with secrets it has generated with itself.
            _manager = manager;
        }

        public static string GenerateToken(byte[] secret, string audience, string issuer, IEnumerable<Claim> claims, int expireMinutes)
        {
            return _manager.GenerateToken(secret, audience, issuer, claims, expireMinutes);
        }

        public static IEnumerable<Claim> ReadClaims(string token)
        {
            return _manager.ReadClaims(token);
        }

        public static bool IsTokenValid(string token)
        {
            return _manager.IsTokenValid(token);
        }
    }
}
