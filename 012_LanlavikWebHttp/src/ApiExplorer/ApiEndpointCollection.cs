namespace Lanlavik.Web.Http.ApiExplorer
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Content the list of Postman WebApi endpoints
    /// </summary>
    internal class ApiEndpointCollection
    {
        /// <summary>
        /// Lower-case names are kept because each one becomes a JSON key of the response.
        /// </summary>
        public Guid id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Holds DateTime ticks of local time, not Unix seconds.
        /// </summary>
        public long timestamp { get; set; }
        public Collection<ApiEnpoint> requests { get; set; }
        public string baseUrl { get; set; }
    }
}
