/*
 * Registers this Web API application with a directory service by POSTing a description of its
 * endpoints. The constructor captures the endpoint collection and the target URL. Send builds a
 * WebApiHost on a worker task and posts it to the URL plus 'webapihost', retrying after a
 * WebException. BuildWebApiHost fills in the name and root URL, adds health-check settings when a
 * monitoring endpoint exists, and copies every endpoint. The request is kept in a field between
 * building and ExecuteRequest, so ExecuteRequest sends whichever request was built last.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Diagnostics;
using Lanlavik.Net.HttpRequest;
using Lanlavik.Web.Http.ApiExplorer;

namespace Lanlavik.Web.Http.Referencing
{
    internal class Referencing
    {
        private readonly ApiEndpointCollection _collection;
        private readonly string _requestUrl;
        private readonly string _formatedApplicationName;
        /// <summary>
        /// Rebuilt on every attempt in Send and read by ExecuteRequest.
        /// </summary>
        private HttpWebRequest _request;
        private readonly HttpPostRequestBuilder _postRequestBuilder;

        // Common
        private const string _applicationDirectoryRoute = "webapihost";

        public Referencing(ApiEndpointCollection collection, string requestUrl, string formatedApplicationName)
        {
            Requires.NotNull(collection, nameof(collection));
            Requires.NotNullOrEmpty(collection.requests, "ApiEndpointCollection Content");
            Requires.NotNullOrEmpty(requestUrl, nameof(requestUrl));
            Requires.NotNullOrEmpty(formatedApplicationName, nameof(formatedApplicationName));

            _collection = collection;
            _requestUrl = requestUrl;
            _formatedApplicationName = formatedApplicationName;
            _postRequestBuilder = new HttpPostRequestBuilder();
        }

        internal async Task Send()
        {
            // The blocking HTTP call and the retry sleeps run on a separate task, so they do not
            // hold the caller's thread.
            await Task.Factory.StartNew(
                () =>
            {
                WebApiHost webApiHost = BuildWebApiHost();
                bool requestOk = false;
                int indexTry = 1;

                // indexTry takes only the values 1 and 2, so there are at most two attempts. A
                // WebException on the second attempt ends the loop after its sleep without further
                // notice.
                while (!requestOk && indexTry < 3)
                {
                    try
                    {
                        var additionnalHeaders = new Dictionary<string, string>();
                        // _requestUrl is concatenated directly, so it needs a trailing separator:
                        // 'base/' becomes 'base/webapihost'.
                        _request = _postRequestBuilder.BuildRequest(_requestUrl + _applicationDirectoryRoute, additionnalHeaders, webApiHost);

                        ExecuteRequest();
                        requestOk = true;
                    }
                    catch (WebException webException)
                    {
                        Trace.Write(webException, "Référencement sur l'ApplicationDirectory. Tentative n°" + indexTry.ToString());
                        // Waits 20 seconds before the next attempt, including after the last
                        // failure. Exceptions other than WebException escape the task and fault
                        // Send.
                        Thread.Sleep(20000);
                    }

                    indexTry++;
                }
            });
        }

        internal WebApiHost BuildWebApiHost()
        {
            var webApiHost = new WebApiHost
            {
                Name = _formatedApplicationName,
                ApiEndpointsRootUrl = _collection.baseUrl
            };

            // Runs after ApiEndpointsRootUrl is set, because the health-check URL is built from
            // it.
            CompleteWithHealthChecksProperties(webApiHost);
            ConvertApiEndpointCollectionToWebApiEndpoints(webApiHost);

            return webApiHost;
        }

        internal void ConvertApiEndpointCollectionToWebApiEndpoints(WebApiHost host)
        {
            var listToSend = new List<WebApiEndpoint>();
            foreach (ApiEnpoint apiEndPoint in _collection.requests)

            {
                listToSend.Add(new WebApiEndpoint
                {
                    Name = apiEndPoint.name,
                    Method = apiEndPoint.method,
                    Url = apiEndPoint.url
                });
            }

            host.ApiEndpoints = listToSend;
        }


        internal void CompleteWithHealthChecksProperties(WebApiHost host)
        {
            ApiEnpoint endpoint = null;
            try
            {
                // First throws ArgumentNullException when requests is null, and
                // InvalidOperationException when no URL contains '/monitoring/health'. Both cases
                // leave endpoint null and the health-check fields at their defaults.
                endpoint = _collection.requests.First(apiEndPoint => apiEndPoint.url != null && apiEndPoint.url.Contains("/monitoring/health"));
            }
            catch (Exception e) when (e is ArgumentNullException || e is InvalidOperationException)
            {
                Trace.Write("Unable to find HealthCheck endpoint !");
            }

            if(endpoint != null)
            {
                // 300000 ms is five minutes between checks.
                host.HealthCheckDelayMs = 300000; // On check toutes les 5min
                // Trimming joins the two parts with exactly one slash: root 'api/' and url
                // '/monitoring/health' give 'api/monitoring/health'.
                host.HealthCheckEndpoint = $"{host.ApiEndpointsRootUrl.TrimEnd('/')}/{endpoint.url.TrimStart('/')}";
                host.HealthCheckThreshold = 2;
            }
        }

        //------------------------
        // Privates
        //------------------------
        private void ExecuteRequest()
        {
            Trace.WriteLine("Referencing.ExecuteRequest.", TraceLevel.Verbose);

            // GetResponse throws WebException for failed or error-status responses, and Send's
            // retry catches it. Any other success status is only logged as a warning, because 204
            // No Content is the expected reply.
            using (var webResponse = _request.GetResponse() as HttpWebResponse)
            {
                if (webResponse.StatusCode != HttpStatusCode.NoContent)
                {
                    Trace.WriteLine($"Referencing.ExecuteRequest. Le code de retour n'est pas celui attendu : " + webResponse.StatusCode.ToString(), TraceLevel.Warning);
                }
            }

            Trace.WriteLine("Referencing.ExecuteRequestInternal Done.", TraceLevel.Verbose);
        }
    }
}
