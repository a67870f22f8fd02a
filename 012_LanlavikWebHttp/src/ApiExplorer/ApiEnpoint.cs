/*
 * One request entry of the collection built from the API explorer: collectionId matches its
 * collection's id, url is relative to that collection's baseUrl, and method holds the HTTP verb
 * name.
 */
namespace Lanlavik.Web.Http.ApiExplorer
{
    using System;

    /// <summary>
    /// Content all the informations of the Postman WebApi endpoint
    /// </summary>
    internal class ApiEnpoint
    {
        public Guid collectionId { get; set; }
        public Guid id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string url { get; set; }
        public string method { get; set; }
        public string headers { get; set; }
        public string data { get; set; }
        public string dataMode { get; set; }
        public long timestamp { get; set; }
    }
}
