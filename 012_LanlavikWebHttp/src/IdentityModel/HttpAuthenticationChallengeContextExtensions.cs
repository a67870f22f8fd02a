/*
 * Installs a challenge on an authentication challenge context by wrapping its current result in
 * AddChallengeOnUnauthorizedResult, so the header is added only if that result ends as a 401.
 */
using System.Net.Http.Headers;
using System.Web.Http.Filters;

namespace Lanlavik.Web.Http.IdentityModel
{
    internal static class HttpAuthenticationChallengeContextExtensions
    {
        public static void ChallengeWith(this HttpAuthenticationChallengeContext context, string scheme, string parameter)
        {
            ChallengeWith(context, new AuthenticationHeaderValue(scheme, parameter));
        }

        public static void ChallengeWith(this HttpAuthenticationChallengeContext context, AuthenticationHeaderValue challenge)
        {
            Requires.NotNull(context, nameof(context));

            // Calling this again nests another wrapper around the first, and each wrapper adds its
            // own scheme only when it is absent.
            context.Result = new AddChallengeOnUnauthorizedResult(challenge, context.Result);
        }
    }
}
