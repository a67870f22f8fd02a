namespace Lanlavik.Web.Http.ApiExplorer
{
    /// <summary>
    /// Represents the Postman WebApi endpoint
    /// </summary>
    internal class FormatLink
    {
        /// <summary>
        /// Both values are plain strings and are not checked here.
        /// </summary>
        public string Type { get; set; }

        public string URL { get; set; }
    }
}
