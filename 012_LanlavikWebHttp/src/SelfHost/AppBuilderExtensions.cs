using Lanlavik.Diagnostics;
using Microsoft.Owin;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using Owin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Lanlavik.Web.Http.SelfHost
{
    /// <summary>
    /// Provides extensions method to register an Angular 4+ SPA .
    /// </summary>
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Adds a middleware that serves a unique Angular SPA, without any defined root path.
        /// </summary>
        /// <param name="builder">The <see cref="IAppBuilder" />.</param>
        /// <param name="rootPath">The root path to the Angular SPA application.</param>
        /// <param name="entryPath">The entry path of the SPA.</param>
        /// <returns>The <see cref="IAppBuilder" />.</returns>
        public static IAppBuilder UseUniqueAngularServer(this IAppBuilder builder, string rootPath, string entryPath)
        {
            Requires.NotNull(builder, "builder");
            Requires.NotNull(rootPath, "rootPath");
            Requires.NotNull(entryPath, "entryPath");

            AngularServerOptions options = BuildCommonOptions(rootPath, entryPath);

            return BuildMiddleWare(builder, options);
        }

        /// <summary>
        /// Adds a middleware that serves a Angular SPA, with a defined root path.
        /// </summary>
        /// <param name="builder">The <see cref="IAppBuilder" />.</param>
        /// <param name="rootPath">The root path to the Angular SPA application.</param>
        /// <param name="entryPath">The entry path of the SPA.</param>
        /// <returns>The <see cref="IAppBuilder" />.</returns>
        public static IAppBuilder UseAngularServer(this IAppBuilder builder, string rootPath, string entryPath)
        {
            Requires.NotNull(builder, "builder");
            Requires.NotNull(rootPath, "rootPath");
            Requires.NotNull(entryPath, "entryPath");

            Trace.WriteLine("AppBuilderExtensions.UseAngularServer rootpath : " + rootPath, TraceLevel.Info);

            AngularServerOptions options = BuildCommonOptions(rootPath, entryPath);
            // The SPA is mounted under its folder name. For example, "C:\\sites\\shop\\" gives
            // "/shop".
            options.FileServerOptions.RequestPath = new PathString("/" + Path.GetFileName(rootPath.TrimEnd(Path.DirectorySeparatorChar)));

            return BuildMiddleWare(builder, options);
        }

        private static AngularServerOptions BuildCommonOptions(string rootPath, string entryPath)
        {
            return new AngularServerOptions
            {
                FileServerOptions = new FileServerOptions
                {
                    EnableDefaultFiles = true,
                    EnableDirectoryBrowsing = false,
                    FileSystem = new PhysicalFileSystem(Path.Combine(rootPath)),
                    StaticFileOptions =
                        {
                            ContentTypeProvider = new CustomContentTypeProvider(),
                            OnPrepareResponse = responseContext =>
                            {
                                // index.html must never be cached, so that clients pick up new
                                // builds.
                                if (responseContext.File.Name.Equals("index.html", StringComparison.OrdinalIgnoreCase))
                                {
                                    responseContext.OwinContext.Response.Headers.Add("Cache-Control", new[] { "no-cache" });
                                    responseContext.OwinContext.Response.Headers.Add("Pragma", new [] { "no-cache" });
                                }
                            }
                        }
                },
                EntryPath = new PathString(entryPath)
            };
        }

        private static IAppBuilder BuildMiddleWare(IAppBuilder builder, AngularServerOptions options)
        {
            // Default files run before the middleware so that directory requests resolve to the
            // default document.
            builder.UseDefaultFiles(options.FileServerOptions.DefaultFilesOptions);

            return builder.Use((Func<Func<IDictionary<string, object>, Task>, Func<IDictionary<string, object>, Task>>)(next => new AngularServerMiddleware(next, options).Invoke));
        }
    }

}
