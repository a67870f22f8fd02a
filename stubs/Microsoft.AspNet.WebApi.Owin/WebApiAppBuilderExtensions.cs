// Stand-in for Microsoft.AspNet.WebApi.Owin (UseWebApi), which NuGet does not serve here.
// Each OWIN request becomes an HttpRequestMessage answered by Web API's own HttpServer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }
            var invoker = new HttpMessageInvoker(new HttpServer(configuration ?? throw new ArgumentNullException(nameof(configuration))));
            // This stub never calls next, so middleware registered after UseWebApi never runs. Web
            // API's own OWIN adapter passes a request on to next when it matches no Web API route.
            return builder.Use(new Func<AppFunc, AppFunc>(next => environment => InvokeAsync(invoker, environment)));
        }

        private static async Task InvokeAsync(HttpMessageInvoker invoker, IDictionary<string, object> environment)
        {
            var requestHeaders = (IDictionary<string, string[]>)environment["owin.RequestHeaders"];
            string host = requestHeaders.TryGetValue("Host", out string[] hosts) ? hosts.First() : "localhost";
            string query = environment["owin.RequestQueryString"] as string;
            string uri = environment["owin.RequestScheme"] + "://" + host + environment["owin.RequestPathBase"] + environment["owin.RequestPath"]
                + (string.IsNullOrEmpty(query) ? string.Empty : "?" + query);

            using (var request = new HttpRequestMessage(new HttpMethod((string)environment["owin.RequestMethod"]), uri))
            {
                request.Content = new StreamContent((Stream)environment["owin.RequestBody"] ?? Stream.Null);
                foreach (KeyValuePair<string, string[]> header in requestHeaders)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                CancellationToken cancellation = environment.TryGetValue("owin.CallCancelled", out object token) ? (CancellationToken)token : CancellationToken.None;

                using (HttpResponseMessage response = await invoker.SendAsync(request, cancellation).ConfigureAwait(false))
                {
                    var responseHeaders = (IDictionary<string, string[]>)environment["owin.ResponseHeaders"];
                    environment["owin.ResponseStatusCode"] = (int)response.StatusCode;
                    environment["owin.ResponseReasonPhrase"] = response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                    {
                        responseHeaders[header.Key] = header.Value.ToArray();
                    }
                    if (response.Content != null)
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                        {
                            responseHeaders[header.Key] = header.Value.ToArray();
                        }
                        await ((Stream)environment["owin.ResponseBody"]).WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                    }
                }
            }
        }
    }
}
