// Stand-in for Microsoft.Owin (PathString, OwinContext), which NuGet does not serve here.
// Only the members that IW.Web.Http and the other stubs call.
using System;
using System.Collections.Generic;

namespace Microsoft.Owin
{
    /// <summary>A request path: empty, or starting with "/".</summary>
    public struct PathString
    {
        public static readonly PathString Empty = new PathString(string.Empty);

        public PathString(string value)
        {
            if (!string.IsNullOrEmpty(value) && value[0] != '/')
            {
                throw new ArgumentException("The path must start with '/'.", nameof(value));
            }
            Value = value;
        }

        public string Value { get; }

        public bool HasValue => !string.IsNullOrEmpty(Value);

        /// <summary>True when <paramref name="path"/> is this path or lies below it; gives the rest.</summary>
        internal bool IsBaseOf(string path, out string remaining)
        {
            string basePath = Value ?? string.Empty;
            remaining = null;
            if (path == null || !path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (path.Length > basePath.Length && basePath.Length > 0 && path[basePath.Length] != '/')
            {
                return false;
            }
            remaining = path.Substring(basePath.Length);
            return true;
        }

        /// <summary>
        /// Gives the raw value, or an empty string for the default struct, with nothing escaped
        /// here; Microsoft.Owin's ToString gives the escaped URI form instead.
        /// </summary>
        public override string ToString() => Value ?? string.Empty;
    }

    /// <summary>The OWIN environment of one request.</summary>
    public interface IOwinContext
    {
        OwinResponse Response { get; }
    }

    public class OwinContext : IOwinContext
    {
        public OwinContext(IDictionary<string, object> environment)
        {
            Response = new OwinResponse(environment ?? throw new ArgumentNullException(nameof(environment)));
        }

        public OwinResponse Response { get; }
    }

    public class OwinResponse
    {
        private readonly IDictionary<string, object> _environment;

        public OwinResponse(IDictionary<string, object> environment)
        {
            _environment = environment;
        }

        /// <summary>
        /// Hands back the environment's own header dictionary by a plain cast, rather than the
        /// IHeaderDictionary wrapper that Microsoft.Owin returns.
        /// </summary>
        public IDictionary<string, string[]> Headers => (IDictionary<string, string[]>)_environment[OwinKeys.ResponseHeaders];
    }

    /// <summary>The OWIN 1.0 environment keys.</summary>
    public static class OwinKeys
    {
        public const string RequestMethod = "owin.RequestMethod";
        public const string RequestScheme = "owin.RequestScheme";
        public const string RequestPathBase = "owin.RequestPathBase";
        public const string RequestPath = "owin.RequestPath";
        public const string RequestQueryString = "owin.RequestQueryString";
        public const string RequestProtocol = "owin.RequestProtocol";
        public const string RequestHeaders = "owin.RequestHeaders";
        public const string RequestBody = "owin.RequestBody";
        public const string ResponseStatusCode = "owin.ResponseStatusCode";
        public const string ResponseReasonPhrase = "owin.ResponseReasonPhrase";
        public const string ResponseHeaders = "owin.ResponseHeaders";
        public const string ResponseBody = "owin.ResponseBody";
        public const string CallCancelled = "owin.CallCancelled";
        public const string Version = "owin.Version";
    }
}
