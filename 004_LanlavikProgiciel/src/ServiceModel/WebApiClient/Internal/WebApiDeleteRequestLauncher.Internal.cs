/*
 * Makes the base request launcher send HTTP DELETE requests by installing a DELETE request builder
 * once the base constructor has run.
 */
using Lanlavik.Net.HttpRequest;

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal
{
    internal class WebApiDeleteRequestLauncher<TIn> : WebApiBaseRequestLauncher<TIn> where TIn : class
    {
        public WebApiDeleteRequestLauncher(WebApiRequestHelperParameter param) : base(param)
        {
            HttpRequestBuilder = new HttpDeleteRequestBuilder();
        }
    }
}
