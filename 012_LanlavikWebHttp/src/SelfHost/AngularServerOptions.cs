using Microsoft.Owin.StaticFiles;
using Microsoft.Owin;

namespace Lanlavik.Web.Http.SelfHost
{
    /// <summary>
    /// Represents Angular server options.
    /// </summary>
    public class AngularServerOptions
    {
        /// <summary>
        /// Gets or sets the <see cref="FileServerOptions"/>.
        /// </summary>
        public FileServerOptions FileServerOptions { get; set; }

        /// <summary>
        /// Gets or sets the angular single page application entry path. This entry path is use to handle
        /// push state.
        /// Default value : empty. In this case, <see cref="Html5Mode"/> return <c>false</c>.
        /// </summary>
        public PathString EntryPath { get; set; }

        /// <summary>
        /// Gets if options are defined to handle push state, using the <see cref="EntryPath"/>.
        /// </summary>
        public bool Html5Mode
        {
            get
            {
                // An empty PathString has no value, so push state stays off unless an entry path
                // is set.
                return EntryPath.HasValue;
            }
        }

        /// <summary>
        /// Instantiate a new <see cref="AngularServerOptions"/> instance.
        /// </summary>
        public AngularServerOptions()
        {
            FileServerOptions = new FileServerOptions();
            EntryPath = PathString.Empty;
        }
    }
}
