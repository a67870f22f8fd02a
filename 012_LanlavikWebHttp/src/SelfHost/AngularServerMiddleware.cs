using Lanlavik.Diagnostics;
using Microsoft.Owin.StaticFiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanlavik.Web.Http.SelfHost
{
    /// <summary>
    /// Represents a middleware to serve an SPA.<br/>
    /// Allow pushState mode.
    /// </summary>
    public class AngularServerMiddleware
    {
        #region fields

        private readonly AngularServerOptions _options;
        private readonly StaticFileMiddleware _innerMiddleware;

        #endregion

        #region constructors

        /// <summary>
        /// Instantiates a new <see cref="AngularServerMiddleware"/> with the provided <paramref name="next"/>
        /// <see cref="T:Func{IDictionary{string, object}, Task}"/> and <paramref name="options"/>.
        /// </summary>
        /// <param name="next">The next <see cref="T:Func{IDictionary{string, object}, Task}"/> to provide to the middleware.</param>
        /// <param name="options">The <see cref="AngularServerOptions"/> provided to the middleware.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="options"/> is <c>null</c>.</exception>
        public AngularServerMiddleware(Func<IDictionary<string, object>, Task> next, AngularServerOptions options)
        {
            Requires.NotNull(options, "options");

            _options = options;

            _innerMiddleware = new StaticFileMiddleware(next, options.FileServerOptions.StaticFileOptions);
        }

        #endregion

        #region Invoke method

        /// <summary>
        /// Invokes the <see cref="AngularServerMiddleware"/> with the provided <paramref name="arg"/> arguments.
        /// </summary>
        /// <param name="arg">The <see cref="IDictionary{string, object}"/> argument for the invocation of the middleware.</param>
        /// <returns>The invocation of the middleware is asynchronous.</returns>
        public async Task Invoke(IDictionary<string, object> arg)
        {
            Requires.NotNull(arg, "arg");

            // A request without a path value would fail at StartsWith.
            string path = arg["owin.RequestPath"] as string;

            Trace.WriteLine("AngularServerMiddleware.Invoke path : " + path, TraceLevel.Info);

            // try to retrieve pushState
            if (!path.StartsWith("/api/") && !path.StartsWith("/swagger"))
            {
                // Extension-less paths under this app's request path are deep links and are
                // rewritten to the entry page.
                if (_options.Html5Mode && IsAsset(path) && IsForMe(path))
                {
                    Trace.WriteLine("AngularServerMiddleware.Invoke sending To Angular", TraceLevel.Info);
                    await SendToAngular(arg);
                    return;
                }
            }

            await _innerMiddleware.Invoke(arg);
        }

        private static bool IsAsset(string path)
        {
            // Takes the last path segment. "/app/home" gives "/home", which has no dot and counts
            // as a route.
            var part = path.LastIndexOf("/", StringComparison.OrdinalIgnoreCase);
            var fileNameAndExtension = path.Substring(part);

            bool isAsset = !fileNameAndExtension.Contains(".");

            return isAsset;
        }

        private bool IsForMe(string path)
        {
            // The trailing slash requires a sub-path, so "/app" alone or "/application/x" do not
            // match "/app".
            return path.StartsWith(_options.FileServerOptions.RequestPath.Value + "/", StringComparison.OrdinalIgnoreCase);
        }

        private async Task SendToAngular(IDictionary<string, object> arg)
        {
            Trace.WriteLine("AngularServerMiddleware.SendToAngular request path : " + _options.EntryPath.Value, TraceLevel.Info);
            // Rewrites the request path in place. Later middleware sees the entry path, not the
            // original one.
            arg["owin.RequestPath"] = _options.EntryPath.Value;
            await _innerMiddleware.Invoke(arg);
        }

        #endregion
    }
}
