/*
 * Makes the base request launcher send HTTP PUT requests by installing a PUT request builder once
 * the base constructor has run.
 */
using Lanlavik.Net.HttpRequest;

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal
{
    internal class WebApiPutRequestLauncher<TIn> : WebApiBaseRequestLauncher<TIn> where TIn : class
    {
        public WebApiPutRequestLauncher(WebApiRequestHelperParameter param) : base(param)
        {
            HttpRequestBuilder = new HttpPutRequestBuilder();
        }
    }
}
