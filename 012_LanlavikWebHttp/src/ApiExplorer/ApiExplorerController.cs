namespace Lanlavik.Web.Http.ApiExplorer
{
    using System;
    using System.Collections.Concurrent;
    using System.Net;
    using System.Net.Http;
    using System.Runtime.Remoting.Messaging;
    using System.Web;
    using System.Web.Http;
    using System.Web.Http.Description;

    /// <summary>
    /// Controller of the ApiExplorer WebApi who resume all the endpoint uri of the service to help testing 
    /// </summary>
    [RoutePrefix("api/explore")]
    public class ApiExplorerController : ApiController
    {
        /// <summary>
        /// Gets a value indicature if the service is running in development mode
        /// </summary>
        private static bool _isModeDev
        {
            get
            {
                // Absent or non-bool data in the logical call context counts as not in development
                // mode.
                bool? result = CallContext.LogicalGetData("WebHostManager.IsModeDev") as bool?;
                return result != null && result.Value;
            }
        }

        /// <summary>
        /// List the endpoint uris of the ASP.NET WebApi service
        /// </summary>
        /// <returns>The HTTP message to return</returns>
        [HttpGet]
        [Route("")]
        [AllowAnonymous]
        [ApiExplorerSettings(IgnoreApi = true)]
        public HttpResponseMessage GetListOfEndpoints()
        {
            // Outside development mode the answer is 404, the same as for a route that does not
            // exist.
            if (!_isModeDev)
            {
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            // Built once per HttpConfiguration and cached in its properties, so the base URI of
            // the first request is kept for later calls. Concurrent first calls may each build,
            // but only one result is stored.
            var result = Configuration.Properties.GetOrAdd("apiExplorerCollection", k =>
            {
                var builder = new ApiEndpointCollectionBuilder(GetApiUriForCollection(), Configuration.Services.GetApiExplorer());

                return builder.Build();
            }) as ApiEndpointCollection;

            return Request.CreateResponse(HttpStatusCode.OK, result, "application/json");
        }

        /// <summary>
        /// Generate the base uri of the service
        /// </summary>
        /// <returns></returns>
        private string GetApiUriForCollection()
        {
            Uri requestUri = Request.RequestUri;
            string uri = string.Empty;

            if (requestUri != null)
            {
                uri = requestUri.Scheme + "://" + requestUri.Authority;
            }

            if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {
                uri = uri.TrimEnd('/') + "/" + HttpContext.Current.Request.ApplicationPath?.TrimStart('/');
            }

            // Always ends with exactly one slash; with no request URI and no HttpContext the
            // result is "/".
            uri = uri.TrimEnd('/') + "/";

            return uri;
        }
    }
}
