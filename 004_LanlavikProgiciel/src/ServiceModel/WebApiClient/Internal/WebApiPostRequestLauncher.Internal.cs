/*
 * Makes the base request launcher send HTTP POST requests by installing a POST request builder
 * once the base constructor has run.
 */
using Lanlavik.Net.HttpRequest;

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal
{
    internal class WebApiPostRequestLauncher<TIn> : WebApiBaseRequestLauncher<TIn> where TIn : class
    {
        public WebApiPostRequestLauncher(WebApiRequestHelperParameter param) : base(param)
        {
            HttpRequestBuilder = new HttpPostRequestBuilder();
        }
    }
}
