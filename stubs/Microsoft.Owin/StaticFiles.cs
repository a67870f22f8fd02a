// Stand-in for Microsoft.Owin.StaticFiles, which NuGet does not serve here.
// Only the members that IW.Web.Http calls: file server options, default files and static files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles.ContentTypes;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Microsoft.Owin.StaticFiles.ContentTypes
{
    public interface IContentTypeProvider
    {
        bool TryGetContentType(string subpath, out string contentType);
    }

    /// <summary>Maps file extensions to MIME types; <see cref="Mappings"/> can be changed.</summary>
    public class FileExtensionContentTypeProvider : IContentTypeProvider
    {
        public FileExtensionContentTypeProvider()
        {
            // Holds only these sixteen extensions, unlike the several hundred in the
            // Microsoft.Owin provider, so a type such as .json finds no match here and the static
            // file middleware passes the request on.
            Mappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { ".html", "text/html" }, { ".htm", "text/html" }, { ".css", "text/css" },
                { ".js", "application/javascript" }, { ".txt", "text/plain" }, { ".xml", "text/xml" },
                { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" },
                { ".svg", "image/svg+xml" }, { ".ico", "image/x-icon" }, { ".woff", "application/font-woff" },
                { ".woff2", "font/woff2" }, { ".ttf", "application/octet-stream" }, { ".map", "text/plain" },
            };
        }

        public IDictionary<string, string> Mappings { get; }

        public bool TryGetContentType(string subpath, out string contentType)
        {
            string extension = Path.GetExtension(subpath ?? string.Empty);
            contentType = null;
            return !string.IsNullOrEmpty(extension) && Mappings.TryGetValue(extension, out contentType);
        }
    }
}

namespace Microsoft.Owin.StaticFiles
{
    /// <summary>The request path and file system that the options of one file server share.</summary>
    public class SharedOptions
    {
        public PathString RequestPath { get; set; } = PathString.Empty;
        public IFileSystem FileSystem { get; set; }
    }

    public abstract class SharedOptionsBase
    {
        protected SharedOptionsBase(SharedOptions sharedOptions)
        {
            SharedOptions = sharedOptions;
        }

        protected SharedOptions SharedOptions { get; }

        public PathString RequestPath { get => SharedOptions.RequestPath; set => SharedOptions.RequestPath = value; }

        public IFileSystem FileSystem { get => SharedOptions.FileSystem; set => SharedOptions.FileSystem = value; }

        internal IFileSystem FileSystemOrDefault => FileSystem ?? (FileSystem = new PhysicalFileSystem("."));
    }

    public class StaticFileResponseContext
    {
        public IOwinContext OwinContext { get; internal set; }
        public IFileInfo File { get; internal set; }
    }

    public class StaticFileOptions : SharedOptionsBase
    {
        public StaticFileOptions() : this(new SharedOptions()) { }

        public StaticFileOptions(SharedOptions sharedOptions) : base(sharedOptions)
        {
            ContentTypeProvider = new FileExtensionContentTypeProvider();
        }

        public IContentTypeProvider ContentTypeProvider { get; set; }
        public Action<StaticFileResponseContext> OnPrepareResponse { get; set; }
    }

    public class DefaultFilesOptions : SharedOptionsBase
    {
        public DefaultFilesOptions() : this(new SharedOptions()) { }

        public DefaultFilesOptions(SharedOptions sharedOptions) : base(sharedOptions)
        {
            DefaultFileNames = new List<string> { "default.htm", "default.html", "index.htm", "index.html" };
        }

        public IList<string> DefaultFileNames { get; set; }
    }

    /// <summary>Options of a file server; its static file and default file options share the
    /// request path and file system set here.</summary>
    public class FileServerOptions : SharedOptionsBase
    {
        public FileServerOptions() : base(new SharedOptions())
        {
            StaticFileOptions = new StaticFileOptions(SharedOptions);
            DefaultFilesOptions = new DefaultFilesOptions(SharedOptions);
        }

        public StaticFileOptions StaticFileOptions { get; private set; }
        public DefaultFilesOptions DefaultFilesOptions { get; private set; }
        public bool EnableDefaultFiles { get; set; }
        public bool EnableDirectoryBrowsing { get; set; }
    }

    /// <summary>Answers GET and HEAD requests for existing files; passes the rest to the next middleware.</summary>
    public class StaticFileMiddleware
    {
        private readonly AppFunc _next;
        private readonly StaticFileOptions _options;

        public StaticFileMiddleware(AppFunc next, StaticFileOptions options)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        public async Task Invoke(IDictionary<string, object> environment)
        {
            string method = (string)environment[OwinKeys.RequestMethod];
            bool isHead = string.Equals(method, "HEAD", StringComparison.OrdinalIgnoreCase);
            if ((isHead || string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase))
                && _options.RequestPath.IsBaseOf((string)environment[OwinKeys.RequestPath], out string subpath)
                && _options.ContentTypeProvider.TryGetContentType(subpath, out string contentType)
                && _options.FileSystemOrDefault.TryGetFileInfo(subpath, out IFileInfo file))
            {
                var headers = (IDictionary<string, string[]>)environment[OwinKeys.ResponseHeaders];
                headers["Content-Type"] = new[] { contentType };
                headers["Content-Length"] = new[] { file.Length.ToString(CultureInfo.InvariantCulture) };
                headers["Last-Modified"] = new[] { file.LastModified.ToString("r", CultureInfo.InvariantCulture) };
                _options.OnPrepareResponse?.Invoke(new StaticFileResponseContext { OwinContext = new OwinContext(environment), File = file });
                // Always answers 200 with the whole file, unlike the Microsoft.Owin middleware,
                // which also sets an ETag and can answer conditional and range requests with 304,
                // 412 or 206.
                environment[OwinKeys.ResponseStatusCode] = 200;
                if (!isHead)
                {
                    using (Stream stream = file.CreateReadStream())
                    {
                        await stream.CopyToAsync((Stream)environment[OwinKeys.ResponseBody]);
                    }
                }
                return;
            }
            await _next(environment);
        }
    }

    /// <summary>Rewrites a request for a folder holding a default file to that file; a folder path
    /// without its final slash is redirected to the path with it.</summary>
    public class DefaultFilesMiddleware
    {
        private readonly AppFunc _next;
        private readonly DefaultFilesOptions _options;

        public DefaultFilesMiddleware(AppFunc next, DefaultFilesOptions options)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        public Task Invoke(IDictionary<string, object> environment)
        {
            string method = (string)environment[OwinKeys.RequestMethod];
            string path = (string)environment[OwinKeys.RequestPath];
            if ((string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase) || string.Equals(method, "HEAD", StringComparison.OrdinalIgnoreCase))
                && _options.RequestPath.IsBaseOf(path, out string subpath)
                && _options.FileSystemOrDefault.TryGetDirectoryContents(subpath, out IEnumerable<IFileInfo> contents))
            {
                string defaultFile = _options.DefaultFileNames.FirstOrDefault(name => contents.Any(file => !file.IsDirectory && string.Equals(file.Name, name, StringComparison.OrdinalIgnoreCase)));
                if (defaultFile != null)
                {
                    if (!path.EndsWith("/", StringComparison.Ordinal))
                    {
                        string query = environment[OwinKeys.RequestQueryString] as string;
                        var headers = (IDictionary<string, string[]>)environment[OwinKeys.ResponseHeaders];
                        environment[OwinKeys.ResponseStatusCode] = 301;
                        headers["Location"] = new[] { environment[OwinKeys.RequestPathBase] + path + "/" + (string.IsNullOrEmpty(query) ? string.Empty : "?" + query) };
                        return Task.FromResult(0);
                    }
                    environment[OwinKeys.RequestPath] = path + defaultFile;
                }
            }
            return _next(environment);
        }
    }
}

namespace Owin
{
    using Microsoft.Owin.StaticFiles;

    public static class DefaultFilesExtensions
    {
        public static IAppBuilder UseDefaultFiles(this IAppBuilder builder, DefaultFilesOptions options)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }
            return builder.Use(new Func<AppFunc, AppFunc>(next => new DefaultFilesMiddleware(next, options).Invoke));
        }
    }
}
