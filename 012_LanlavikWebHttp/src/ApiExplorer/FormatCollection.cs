namespace Lanlavik.Web.Http.ApiExplorer
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Content the list of links lonked to the WebApi endpoint represented in this API endpoint
    /// </summary>
    internal class FormatCollection
    {
        /// <summary>
        /// Each link pairs a type with a URL; the list is null until assigned.
        /// </summary>
        public Collection<FormatLink> Links { get; set; }
    }
}
