using Microsoft.Owin.StaticFiles.ContentTypes;

namespace Lanlavik.Web.Http.SelfHost
{
    /// <summary>
    /// <see cref="IContentTypeProvider"/> implementation to configure extensions to MIME types mapping.
    /// </summary>
    public class CustomContentTypeProvider : FileExtensionContentTypeProvider
    {

        /// <summary>
        /// Initialize new instance of the <see cref="CustomContentTypeProvider"/> class.
        /// </summary>
        public CustomContentTypeProvider()
        {
            // Adds or overrides the MIME type for .json files.
            Mappings.Add(".json", "application/json");
        }
    }
}
