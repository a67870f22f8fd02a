/*
 * Makes the base request launcher send HTTP GET requests by installing a GET request builder once
 * the base constructor has run.
 */
using Lanlavik.Net.HttpRequest;

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal
{
    internal class WebApiGetRequestLauncher<TIn> : WebApiBaseRequestLauncher<TIn> where TIn : class
    {
        public WebApiGetRequestLauncher(WebApiRequestHelperParameter param) : base(param)
        {
            HttpRequestBuilder = new HttpGetRequestBuilder();
        }
    }
}
