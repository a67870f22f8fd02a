using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal
{
    /// <summary>
    /// This class serves as a handler in the Chain of Responsibility Pattern
    /// It's designed to return a webApiAuthenticateUrl generated from the current webApi Request Url base on a specific sub-classes chain of responsibilities
    /// You can set the <param name="Next">Next</param>Handler to manage by yourself the chain of responsibility and exception management
    /// </summary>
    internal abstract class WebApiAuthenticateUrlHandler
    {
        /// <summary>
        /// Gets or sets the next.
        /// </summary>
        /// <value>
        /// The next.
        /// </value>
        internal WebApiAuthenticateUrlHandler Next { get; set; }
        
        /// <summary>
        /// Handles the specified request URL.
        /// </summary>
        /// <param name="requestUrl">The request URL.</param>
        public abstract string Handle(string requestUrl);
    }

    /// <summary>
    /// Handle webApi 2.x urls such as : http://webApiAdress/api/v20/accountOfes/falcon
    /// Returns http://webApiAdress/api/v20/access-tokens 
    /// </summary>
    internal class WebApiAuthenticateUrlHandlerWithVersion : WebApiAuthenticateUrlHandler
    {
        /// <summary>Initializes a new instance of the <see cref="WebApiAuthenticateUrlHandlerWithVersion"/> class.</summary>
        /// <param name="next">The next.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public WebApiAuthenticateUrlHandlerWithVersion(WebApiAuthenticateUrlHandler next)
        {
            this.Next = next;
        }

        /// <summary>
        /// Handles the specified request URL.
        /// </summary>
        /// <param name="requestUrl">The request URL.</param>
        public override string Handle(string requestUrl)
        {
            Match match = Regex.Match(requestUrl, @"(api\/v){1}\d+(\/){1}");
            if (match.Success)
            {
                // Everything after the version segment is discarded, including any query string.
                return requestUrl.Substring(0, match.Index + match.Length) + "access-tokens";
            }
            else
            {
                // Next is assumed to be set; a handler built with a null next throws
                // NullReferenceException when its pattern does not match.
                return this.Next.Handle(requestUrl);
            }
        }
    }

    /// <summary>
    /// Handle webApi 2.x urls such as : http://webApiAdress/api/accountOfes/falcon
    /// Returns http://webApiAdress/api/authentication
    /// </summary>
    internal class WebApiAuthenticateUrlHandlerWithoutVersion : WebApiAuthenticateUrlHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebApiAuthenticateUrlHandlerWithoutVersion"/> class.
        /// </summary>
        /// <param name="next">The next.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public WebApiAuthenticateUrlHandlerWithoutVersion(WebApiAuthenticateUrlHandler next)
        {
            this.Next = next;
        }
        
        /// <summary>
        /// Handles the specified request URL.
        /// </summary>
        /// <param name="requestUrl">The request URL.</param>
        public override string Handle(string requestUrl)
        {
            // Ordinal comparison, so "API/" in uppercase does not match and falls through to the
            // next handler.
            int loc = requestUrl.IndexOf("api/", System.StringComparison.Ordinal);
            // Strictly greater than zero: a URL that starts with "api/" has no base to keep, so it
            // is passed down the chain.
            if (loc > 0)
            {
                return requestUrl.Substring(0, loc) + "api/authentication";
            }
            else
            {
                return this.Next.Handle(requestUrl);
            }
        }
    }

    /// <summary>
    /// Default chain of responsibility handler : http://webApiAdress/ -> http://webApiAdress/api/authentication
    /// </summary>
    internal class WebApiAuthenticateUrlDefaultHandler : WebApiAuthenticateUrlHandler
    {
        /// <summary>
        /// Handles the specified request URL.
        /// </summary>
        /// <param name="requestUrl">The request URL.</param>
        public override string Handle(string requestUrl)
        {
            return requestUrl + "api/authentication";
        }
    }
}
