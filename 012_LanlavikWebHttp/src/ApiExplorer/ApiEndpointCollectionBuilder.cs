/*
 * Turns the Web API explorer's descriptions into one collection object: each description becomes
 * one request entry tagged with the collection's id and placed under the base url given at
 * construction.
 */
namespace Lanlavik.Web.Http.ApiExplorer
{
    using System;
    using System.Collections.ObjectModel;
    using System.Web.Http.Description;

    /// <summary>
    /// Build a list of Postman WebApi endpoints content in  and API endpoint
    /// </summary>
    internal class ApiEndpointCollectionBuilder
    {
        private readonly IApiExplorer _apiExplorer;

        /// <summary>
        /// Api base url
        /// </summary>
        private readonly string _baseUri;

        public ApiEndpointCollectionBuilder(string baseUri, IApiExplorer apiExplorer)
        {
            Requires.NotNull(baseUri, nameof(baseUri));
            Requires.NotNull(apiExplorer, nameof(apiExplorer));

            _apiExplorer = apiExplorer;
            _baseUri = baseUri;
        }

        public ApiEndpointCollection Build()
        {
            // One id is generated per Build call and copied into every request's collectionId,
            // which links each request to this collection.
            Guid collectionId = Guid.NewGuid();
            // The collection timestamp is the local DateTime.Now in ticks, while each request's
            // timestamp stays 0.
            var collection = new ApiEndpointCollection { id = collectionId, name = "ApiExplorer", timestamp = DateTime.Now.Ticks, requests = new Collection<ApiEnpoint>(), baseUrl = _baseUri };

            foreach (ApiDescription description in _apiExplorer.ApiDescriptions)
            {
                // Only the verb, route, documentation and action name come from the description;
                // data and headers stay empty, and dataMode is always "params".
                var request = new ApiEnpoint
                {
                    collectionId = collectionId,
                    id = Guid.NewGuid(),
                    method = description.HttpMethod.Method,
                    url = description.RelativePath,
                    description = description.Documentation,
                    name = description.ActionDescriptor.ActionName,
                    data = "",
                    headers = "",
                    dataMode = "params",
                    timestamp = 0
                };

                collection.requests.Add(request);
            }

            return collection;
        }
    }
}
