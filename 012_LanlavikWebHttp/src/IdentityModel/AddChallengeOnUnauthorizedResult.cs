/*
 * Wraps another action result and, once that result has produced its response, adds a
 * WWW-Authenticate challenge if the response is 401 Unauthorized. ChallengeWith installs it during
 * the challenge phase of the JWT filter, so it wraps whatever result the action or the
 * authentication step produced.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Lanlavik.Web.Http.IdentityModel
{
    internal class AddChallengeOnUnauthorizedResult : IHttpActionResult
    {
        public AddChallengeOnUnauthorizedResult(AuthenticationHeaderValue challenge, IHttpActionResult innerResult)
        {
            Challenge = challenge;
            InnerResult = innerResult;
        }

        public AuthenticationHeaderValue Challenge { get; private set; }
        public IHttpActionResult InnerResult { get; private set; }

        public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await InnerResult.ExecuteAsync(cancellationToken);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // The scheme check uses case-sensitive string equality. An existing 'Bearer'
                // challenge prevents a second one, but 'bearer' would not. Responses other than
                // 401 pass through untouched.
                if (false == response.Headers.WwwAuthenticate.Any(h => h.Scheme == Challenge.Scheme))
                {
                    response.Headers.WwwAuthenticate.Add(Challenge);
                }
            }

            return response;
        }
    }
}
