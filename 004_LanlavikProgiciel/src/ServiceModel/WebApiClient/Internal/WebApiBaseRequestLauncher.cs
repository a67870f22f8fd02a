/*
 * Sends requests to a Web API and turns every outcome into a BusinessResult, either parsed JSON, a
 * copied response stream or error and warning entries. Each public entry point stores the URL,
 * headers and content in instance fields, adds a Bearer token to a private header copy unless the
 * caller supplied an Authorization header, and sends the request. If the result carries an
 * Unauthorized error, the cached tokens are cleared and the entry point calls itself again, within
 * a retry budget shared by the whole instance. The synchronous paths build HttpWebRequest objects
 * through HttpRequestBuilder, while the multipart path uses HttpClient asynchronously.
 */
#region using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Lanlavik.Data;
using Lanlavik.Diagnostics;
using Lanlavik.IO;
using Lanlavik.Net.HttpRequest;
using Lanlavik.Progiciel.Data;
using Lanlavik.ServiceModel.Security;
using Lanlavik.ServiceModel.Streaming;
using Newtonsoft.Json;
using Thread = System.Threading.Thread;

#endregion

namespace Lanlavik.Progiciel.ServiceModel.WebApiClient.Internal
{
    /// <summary>
    /// Main class for launching request to Web Api. Provides retry mechanism upon authentication failure.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
    internal abstract class WebApiBaseRequestLauncher<TIn> where TIn : class
    {
        #region Properties

        /// <summary>
        /// Supplies the timeout in milliseconds and is passed on to WebApiAuthentication when a
        /// token is requested.
        /// </summary>
        private readonly WebApiRequestHelperParameter _webApiRequestHelperParameter;
        /// <summary>
        /// Token cache that is cleared before each re-authentication retry, so the next
        /// AuthenticateIfNeeded call has to fetch a fresh token.
        /// </summary>
        private readonly ITokensContextAccessor _tokenRepositoryAccessor;

        /// <summary>
        /// Request state set by each entry point and read by the later steps (LaunchCommonRequest,
        /// AuthenticateIfNeeded). Calls on one instance therefore overwrite each other's values.
        /// </summary>
        private string _requestUrl;
        /// <summary>
        /// The caller's own header dictionary, or a new empty one when null. Retries start again
        /// from it, so they never carry the Authorization header added to _headers.
        /// </summary>
        private Dictionary<string, string> _initialHeaders;
        /// <summary>
        /// Private copy of the caller's headers with the custom headers added. AddAccessTokenHeader
        /// then writes the Bearer Authorization entry into it.
        /// </summary>
        private Dictionary<string, string> _headers;
        private TIn _content;
        /// <summary>
        /// True when the caller sent its own Authorization header. In that case no token is fetched
        /// and ShouldReauthenticate never allows a retry.
        /// </summary>
        private bool _useCustomAuthentication;

        /// <summary>
        /// Number of retry when authentication failed
        /// </summary>
        private int _authenticationRetryPerformed = 0;

        /// <summary>
        /// Asks the server to answer a 400 with a serialized BusinessResult, which
        /// FillBusinessResultFromJsonResponse then merges.
        /// </summary>
        private const string CustomHeaderNameForBadRequestAsBusinessresult = "Expect-BadRequest";
        private const string CustomHeaderValueForBadRequestAsBusinessresult = "business-result-json";
        private const string CustomHeaderNameForLanguage = "Accept-Language";

        //HttpWebRequest Builder according to the Provider <--> protected for Unit Test
        protected HttpBaseRequestBuilder HttpRequestBuilder;
        #endregion

        #region Constructors

        /// <summary>
        /// Takes the token cache from the TokensContextAccessor singleton, so token clearing
        /// affects every launcher that shares that context.
        /// </summary>
        public WebApiBaseRequestLauncher(WebApiRequestHelperParameter param)
        {
            _webApiRequestHelperParameter = param;
            _tokenRepositoryAccessor = TokensContextAccessor.Instance;
        }

        #endregion

        #region Methods

        #region Request launching

        /// <summary>
        /// Launch a request with a business result output. It may launch request twice if Identity provider and client are out of sync.<br/>
        /// Support multithreading.
        /// </summary>
        internal BusinessResult<TOut> LaunchRequest<TOut>(string requestUrl, Dictionary<string, string> headers, TIn content)
        {
            // Every launch resets the request fields, including during a retry, because the retry
            // re-enters this method.
            _requestUrl = requestUrl;
            _initialHeaders = NormalizeHeaders(headers);
            // Built from the raw headers argument and not from _initialHeaders, so the caller's
            // dictionary is copied and never modified.
            _headers = AddOrCreateCustomHeaders(headers);
            _content = content;
            _useCustomAuthentication = UseCustomAuthentication();

            var br = new BusinessResult<TOut>();

            // The second delegate is the retry path. It re-enters this method with the original
            // headers, which recomputes everything, including a fresh token.
            br = LaunchCommonRequest<BusinessResult<TOut>>(
                    br,
                    (br2, requestUrl2, headers2, content2) =>
                    {
                        var brActualRequest = LaunchRequestInternal<TOut>(requestUrl2, headers2, content2);
                        br2.Merge(brActualRequest);
                        if (br2.IsSuccess)
                        {
                            // The value is copied only on success, so a failed call leaves Value
                            // at its default even if some payload was read.
                            br2.Value = brActualRequest.Value;
                        }
                    },
                    (requestUrl3, headers3, content3) =>
                        LaunchRequest<TOut>(requestUrl3, headers3, content3));

            return br;
        }

        /// <summary>
        /// Launch a request with a business result output. It may launch request twice if Identity provider and client are out of sync.<br/>
        /// Support multithreading.
        /// </summary>
        internal BusinessResult LaunchRequest(string requestUrl, Dictionary<string, string> headers, TIn content)
        {
            _requestUrl = requestUrl;
            _initialHeaders = NormalizeHeaders(headers);
            _headers = AddOrCreateCustomHeaders(headers);
            _content = content;
            _useCustomAuthentication = UseCustomAuthentication();

            var br = new BusinessResult();

            br = LaunchCommonRequest<BusinessResult>(
                    br,
                    (br2, requestUrl2, headers2, content2) =>
                    {
                        // The result type is object because no value is needed here. Only its
                        // errors and warnings are merged.
                        var brActualRequest = LaunchRequestInternal<object>(requestUrl2, headers2, content2);
                        br2.Merge(brActualRequest);
                    },
                    (requestUrl3, headers3, content3) =>
                        LaunchRequest(requestUrl3, headers3, content3));

            return br;
        }

        /// <summary>
        /// Unlike LaunchRequest, this method repeats the authenticate, send and retry steps inline,
        /// because it fills a StreamResponse instead of a BusinessResult.
        /// </summary>
        internal StreamResponse LaunchStreamRequest(string requestUrl, Dictionary<string, string> headers, TIn content, out Dictionary<string, string> responseHeaders)
        {
            responseHeaders = null;
            _requestUrl = requestUrl;
            _initialHeaders = NormalizeHeaders(headers);
            _headers = AddOrCreateCustomHeaders(headers);
            _content = content;
            _useCustomAuthentication = UseCustomAuthentication();

            // Starts with an empty MemoryStream, so on failure the caller still gets a non-null
            // stream.
            var sResponse = CreateStreamResponse();
            if (!_useCustomAuthentication)
            {
                sResponse.Br.Merge(AddAccessTokenHeader());
            }
            if (sResponse.Br.IsSuccess)
            {
                var headersToSend = CompactHeaders();
                var sr = LaunchRequestInternal(requestUrl, headersToSend, content, out responseHeaders);
                sResponse.Br.Merge(sr.Br);
                sResponse.Stream = sr.Stream;
            }

            var shouldReauthenticate = ShouldReauthenticate(sResponse.Br);
            if (shouldReauthenticate)
            {
                _tokenRepositoryAccessor.TokensContext.ClearTokens();
                // The recursive call overwrites responseHeaders and the whole response, so only
                // the last attempt's headers and stream are returned.
                sResponse = LaunchStreamRequest(requestUrl, headers, content, out responseHeaders);
            }

            return sResponse;
        }
        
        internal async Task<BusinessResult<TOut>> LaunchMultiPartRequest<TOut>(string requestUrl, Dictionary<string, string> values, Dictionary<string, Stream> streams)
        {
            _requestUrl = requestUrl;
            // Forced to false because the multipart path takes no caller headers, so an access
            // token is always requested.
            _useCustomAuthentication = false;
            _content = null; // content does not make sense for mutlipart request
            _initialHeaders = NormalizeHeaders(null); // headers does not make sense for mutlipart request
            // Starts empty: apart from the Authorization entry added later, the multipart request
            // gets its custom headers from GenerateMultipartRequest.
            _headers = new Dictionary<string, string>();

            // A retry sends the streams again from where they started.
            var startPositions = streams.Where(stream => stream.Value?.CanSeek == true).ToDictionary(stream => stream.Key, stream => stream.Value.Position);

            // launch async in order to wait end of the request before Garbage Collector deletes streams
            BusinessResult<TOut> br = await LaunchWithAuthenticationAsync(
                authorizationHeaders => LaunchMultipartRequestInternal<TOut>(requestUrl, authorizationHeaders, values, streams),
                () =>
                {
                    // Rewinds each seekable stream to the position recorded before the first
                    // attempt. Non-seekable streams cannot be rewound and are sent from wherever
                    // the failed attempt left them.
                    foreach (KeyValuePair<string, long> start in startPositions)
                    {
                        streams[start.Key].Position = start.Value;
                    }
                    // Re-entering the method records the positions again, which are now the
                    // restored ones, so each later retry rewinds to the same point.
                    return LaunchMultiPartRequest<TOut>(requestUrl, values, streams);
                }).ConfigureAwait(false);

            return br;
        }
        
        #endregion
        
        #region Headers preparing

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool UseCustomAuthentication()
        {
            // Checks for the key "Authorization" using the caller's dictionary comparer, because
            // _initialHeaders is the caller's own instance.
            return _initialHeaders.ContainsKey(HttpRequestHeader.Authorization.ToString());
        }

        /// <summary>
        /// if headers contains null value, replace by a non null Dictionary, else return the Dictionary, by creating the add the specifics Lanlavik custom 
        /// Headers
        /// </summary>
        private static Dictionary<string, string> AddOrCreateCustomHeaders(Dictionary<string, string> headers)
        {
            // Copies into a new dictionary, so the added headers never reach the caller's instance
            // or _initialHeaders.
            headers = new Dictionary<string, string>(NormalizeHeaders(headers));
            AddBadRequestFormatHeader(headers);
            AddLanguageHeader(headers);
            return headers;
        }

        private static Dictionary<string, string> NormalizeHeaders(Dictionary<string, string> headers)
        {
            if (headers == null)
            {
                headers = new Dictionary<string, string>();
            }
            return headers;
        }

        /// <summary>
        /// Méthode qui permet de redéfinir le format de retour de WebAPI en cas d'erreur 400 pour reformater la BusinessResult
        /// </summary>
        private static void AddBadRequestFormatHeader(Dictionary<string, string> headers)
        {
            // A header the caller already supplied is kept as is; the default value is added only
            // when the key is absent.
            if (!headers.ContainsKey(CustomHeaderNameForBadRequestAsBusinessresult))
            {
                headers.Add(CustomHeaderNameForBadRequestAsBusinessresult, CustomHeaderValueForBadRequestAsBusinessresult);
            }
        }

        /// <summary>
        /// Adds the current thread's culture name, for example "fr-FR", unless the caller already
        /// set Accept-Language. The server therefore gets the caller's culture without any explicit
        /// setting.
        /// </summary>
        private static void AddLanguageHeader(Dictionary<string, string> headers)
        {
            if (headers == null)
            {
                return;
            }

            if (!headers.ContainsKey(CustomHeaderNameForLanguage))
            {
                headers.Add(CustomHeaderNameForLanguage, Thread.CurrentThread.CurrentCulture.Name);
            }
        }

        /// <summary>
        /// Writes the Authorization header only when a token was obtained. A token failure is
        /// merged into the result instead, which skips the request and can trigger a retry if it is
        /// an Unauthorized error.
        /// </summary>
        private BusinessResult AddAccessTokenHeader()
        {
            var br = new BusinessResult();
            var brToken = AuthenticateIfNeeded();
            br.Merge(brToken);
            if (br.IsSuccess)
            {
                CreateAuthorizationHeader(brToken.Value);
            }

            return br;
        }
        #endregion

        #region Retry logic

        /// <summary>
        /// Async twin of LaunchCommonRequest for the multipart path. It passes _headers directly,
        /// not a compacted copy, to the request delegate.
        /// </summary>
        private async Task<BusinessResult<TOut>> LaunchWithAuthenticationAsync<TOut>(
            Func<Dictionary<string, string>, Task<BusinessResult<TOut>>> launchActionIfAuthenticated,
            Func<Task<BusinessResult<TOut>>> launchActionIfShouldReauthenticate)
        {
            var br = new BusinessResult<TOut>();
            if (!_useCustomAuthentication)
            {
                br.Merge(AddAccessTokenHeader());
            }

            if (br.IsSuccess)
            {
                // Run user request
                BusinessResult<TOut> brActualRequest = await launchActionIfAuthenticated(_headers).ConfigureAwait(false);

                br.Merge(brActualRequest);
                // Unlike the synchronous path, the value is copied even when the request failed.
                br.Value = brActualRequest.Value;
            }

            // Checked even when the token step failed, so an Unauthorized error from
            // authentication also clears tokens and retries.
            if (ShouldReauthenticate(br))
            {
                _tokenRepositoryAccessor.TokensContext.ClearTokens();
                // Second run if the Status was Unauthorized
                br = await launchActionIfShouldReauthenticate().ConfigureAwait(false);
            }

            return br;
        }

        #endregion

        #region multipart

        /// <summary>
        /// Exceptions from SendAsync or from reading the body are not caught here and reach the
        /// caller of LaunchMultiPartRequest. Only HTTP status failures become errors in the result.
        /// </summary>
        private async Task<BusinessResult<TOut>> LaunchMultipartRequestInternal<TOut>(string requestUrl, Dictionary<string, string> authorizationHeaders,
            Dictionary<string, string> values, Dictionary<string, Stream> streams)
        {
            string invariantCulture =
                string.Format(CultureInfo.InvariantCulture, "WebApiBaseRequestLauncher.LaunchMultipartRequestInternal. RequestUrl={0}", requestUrl);
            Trace.WriteLine(invariantCulture, TraceLevel.Info);
            var br = new BusinessResult<TOut>();
            
            // Built fresh on every attempt, because a sent request message cannot be sent again.
            // The streams survive thanks to CallerStreamContent.
            MultipartFormDataContent content = GenerateMultipartFormDataContent(values, streams);
            HttpRequestMessage request = GenerateMultipartRequest(requestUrl, authorizationHeaders, content);
            using (var client = InitializeHttpClient())
            {
                using (HttpResponseMessage resp = await client.SendAsync(request).ConfigureAwait(false))
                {
                    // The body is read whatever the status, because the error path needs it as
                    // well, for example the BusinessResult JSON of a 400.
                    string jsonText = string.Empty;
                    using (var sr = new StreamReader(await resp.Content.ReadAsStreamAsync().ConfigureAwait(false)))
                    {
                        jsonText = sr.ReadToEnd();
                    }
                    // HttpClient does not throw for non-success statuses, so 401, 400 and other
                    // codes are mapped here by the same helper as the synchronous path.
                    if (!resp.IsSuccessStatusCode)
                    {
                        FillBusinessResultFromJsonResponse(resp.StatusCode, jsonText, resp.ReasonPhrase, br);
                    }
                    else
                    {
                        var jsonResponse = JsonConvert.DeserializeObject<TOut>(jsonText);
                        br.Value = jsonResponse;
                    }
                }
            }
            return br;
        }

        private static MultipartFormDataContent GenerateMultipartFormDataContent(Dictionary<string, string> values,
            Dictionary<string, Stream> streams)
        {
            string invariantCulture = string.Format(CultureInfo.InvariantCulture,
                "WebApiBaseRequestLauncher.GenerateMultipartFormDataContent from {0} headers and {1} streams", values.Count, streams.Count);
            Trace.WriteLine(invariantCulture, TraceLevel.Info);
            var content = new MultipartFormDataContent();
            // Streams are added first, each with its key as both the form field name and the file
            // name. The string values follow, with the key as the field name only.
            foreach (KeyValuePair<string, Stream> stream in streams)
            {
                // MultipartFormDataContent.Add can throws exception that should be checked
                // if content value, and therefore streams, caller should check  that content value has been correctly set
                //(ie values which are null are not valid)
                var streamContent = new CallerStreamContent(stream.Value);
                // need to handle double key with parameter name, for example "docs1"
                content.Add(streamContent, stream.Key, stream.Key);
            }
            foreach (KeyValuePair<string, string> simpleParam in values)
            {
                // StringContent rejects a null value, so a null entry in values throws while the
                // content is being built.
                var stringContent = new StringContent(simpleParam.Value);
                // need to handle double key with parameter name, for example "docs1"
                content.Add(stringContent, simpleParam.Key);
            }
            return content;
        }
        
        /// <summary>
        /// Leaves the caller's stream open when the sent request is disposed, so that a retry can
        /// send it again.
        /// </summary>
        private sealed class CallerStreamContent : StreamContent
        {
            public CallerStreamContent(Stream content) : base(content)
            {
            }

            /// <summary>
            /// Does not call the base Dispose, so the wrapped stream is left open when the request
            /// or content is disposed. The caller stays responsible for closing it.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
            }
        }

        private static HttpRequestMessage GenerateMultipartRequest(string requestUrl, Dictionary<string, string> authorizationHeaders,
            MultipartFormDataContent content)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);
            // Copies the Authorization entry and any other entries from _headers into the request
            // headers.
            foreach (KeyValuePair<string, string> header in authorizationHeaders)
            {
                request.Headers.Add(header.Key, header.Value);
            }
            // HttpHeaders lookups ignore case, so an existing entry with any casing prevents a
            // duplicate.
            if (!request.Headers.Contains(CustomHeaderNameForBadRequestAsBusinessresult))
            {
                request.Headers.Add(CustomHeaderNameForBadRequestAsBusinessresult, CustomHeaderValueForBadRequestAsBusinessresult);
            }
            if (!request.Headers.Contains(CustomHeaderNameForLanguage))
            {
                request.Headers.Add(CustomHeaderNameForLanguage, Thread.CurrentThread.CurrentCulture.Name);
            }
            request.Content = content;
            return request;
        }

        private HttpClient InitializeHttpClient()
        {
            var client = new HttpClient();
            client.Timeout = GetHttpClientTimeout();
            return client;
        }

        private TimeSpan GetHttpClientTimeout()
        {
            // The configured timeout is in milliseconds. Zero or a negative value falls back to
            // 600000 ms, that is ten minutes; for example, Timeout = 30000 gives 30 seconds.
            return TimeSpan.FromMilliseconds(_webApiRequestHelperParameter.Timeout > 0 ? _webApiRequestHelperParameter.Timeout : 600000);
        }
        #endregion

        #region Common

        /// <summary>
        /// Shared skeleton for both LaunchRequest overloads. It fetches a token if needed, runs
        /// requestAction on a compacted header copy, and on an Unauthorized error replaces br with
        /// the result of a full re-run through initialeFunction.
        /// </summary>
        private TBusinessResult LaunchCommonRequest<TBusinessResult>(TBusinessResult br,
            Action<TBusinessResult, string, Dictionary<string, string>, TIn> requestAction,
            Func<string, Dictionary<string, string>, TIn, TBusinessResult> initialeFunction)
            where TBusinessResult : BusinessResult
        {
            if (!_useCustomAuthentication)
            {
                br.Merge(AddAccessTokenHeader());
            }

            // Skipped when the token step failed, so the request is never sent without the
            // expected Authorization header.
            if (br.IsSuccess)
            {
                var headersToSend = CompactHeaders();
                requestAction(br, _requestUrl, headersToSend, _content);
            }

            var shouldReauthenticate = ShouldReauthenticate(br);
            if (shouldReauthenticate)
            {
                _tokenRepositoryAccessor.TokensContext.ClearTokens();
                // Second run if the Status was Unauthorized
                br = initialeFunction(_requestUrl, _initialHeaders, _content);
            }

            return br;
        }

        private BusinessResult<string> AuthenticateIfNeeded()
        {
            // A new authenticator is built on every call, with the current URL and the shared
            // token cache. A cached token is presumably reused until ClearTokens empties it.
            var authentication = new WebApiAuthentication(_requestUrl, _webApiRequestHelperParameter, _tokenRepositoryAccessor);
            BusinessResult<string> br = authentication.RetrieveAccessToken();
            return br;
        }

        private void CreateAuthorizationHeader(string token)
        {
            // Dictionary.Add throws if the key already exists, so this is reached only when
            // _headers was rebuilt for this launch and the caller gave no Authorization header.
            _headers.Add(HttpRequestHeader.Authorization.ToString(), "Bearer " + token);
        }

        private Dictionary<string, string> CompactHeaders()
        {
            // Always returns a new dictionary, so headers added later, such as the language header
            // in LaunchRequestInternal, never alter _headers. If a key appears more than once, the
            // first value is kept.
            var headers = new Dictionary<string, string>();
            if (_headers != null && _headers.Count > 0)
            {
                // suppression des doublons des clés
                headers = _headers.Concat(headers)
                                  .GroupBy(d => d.Key)
                                  .ToDictionary(d => d.Key, d => d.First().Value);
            }
            return headers;
        }

        internal BusinessResult<TOut> LaunchRequestInternal<TOut>(string requestUrl, Dictionary<string, string> headers, TIn content)
        {
            // Overload for callers that do not need the response headers; they are discarded.
            return LaunchRequestInternal<TOut>(requestUrl, headers, content, out Dictionary<string, string> tmp);
        }

        internal BusinessResult<TOut> LaunchRequestInternal<TOut>(string requestUrl, Dictionary<string, string> headers, TIn content, out Dictionary<string, string> responseHeaders)
        {
            string invariantCulture = string.Format(CultureInfo.InvariantCulture, "WebApiBaseRequestLauncher.LaunchRequestInternal<TOut>. RequestUrl={0}", requestUrl);
            Trace.WriteLine(invariantCulture, TraceLevel.Info);
            var br = new BusinessResult<TOut>();
            responseHeaders = null;
            try
            {
                // Adds Accept-Language if it is missing. Headers built by AddOrCreateCustomHeaders
                // already have it, but callers of this internal method may pass other
                // dictionaries.
                AddLanguageHeader(headers);
                HttpWebRequest request = HttpRequestBuilder.BuildRequest(requestUrl, headers, content);
                // The HttpWebRequest timeout is overridden only for a positive setting; otherwise
                // the builder's or the framework's default applies.
                if (_webApiRequestHelperParameter.Timeout > 0)
                {
                    request.Timeout = _webApiRequestHelperParameter.Timeout;
                }
                Trace.WriteLine("WebApiBaseRequestLauncher.LaunchRequestInternal<TOut>. Execution de la requete.", TraceLevel.Info);
                var brRequest = ExecuteRequest<TOut>(request, out responseHeaders);

                br.Merge(brRequest);
                if (br.IsSuccess)
                {
                    br.Value = brRequest.Value;
                }
                else
                {
                    Trace.WriteLine($"WebApiBaseRequestLauncher.LaunchRequestInternal<TOut>. Erreur d'execution :\u00A0{br.GetAllViolationMessages()}",
                        TraceLevel.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes, including a JSON parsing failure thrown while an
                // error response is handled, becomes one OtherError carrying the exception
                // message.
                Trace.Write(ex, TraceLevel.Critical);
                br.AddError(FrameworkBusinessErrorKinds.WebApiRef.OtherError, ex.Message);
            }
            return br;
        }
        
        private StreamResponse LaunchRequestInternal(string requestUrl, Dictionary<string, string> headers, TIn content,
            out Dictionary<string, string> responseHeaders)
        {
            string invariantCulture = string.Format(CultureInfo.InvariantCulture, "WebApiBaseRequestLauncher.LaunchRequestInternal. RequestUrl={0}", requestUrl);
            Trace.WriteLine(invariantCulture, TraceLevel.Info);
            // Starts from an empty stream so that an exception still returns a usable
            // StreamResponse.
            var sResponse = CreateStreamResponse();
            responseHeaders = null;
            try
            {
                // No language header is added here; the stream path relies on
                // AddOrCreateCustomHeaders having already set it.
                HttpWebRequest request = HttpRequestBuilder.BuildRequest(requestUrl, headers, content);
                if (_webApiRequestHelperParameter.Timeout > 0)
                {
                    request.Timeout = _webApiRequestHelperParameter.Timeout;
                }
                Trace.WriteLine("WebApiBaseRequestLauncher.LaunchRequestInternal. Execution de la requete.", TraceLevel.Info);
                sResponse = ExecuteRequest(request, out responseHeaders);
            }
            catch (Exception ex)
            {
                Trace.Write(ex, TraceLevel.Critical);
                sResponse.Br.AddError(FrameworkBusinessErrorKinds.WebApiRef.OtherError, ex.Message);
            }
            return sResponse;
        }

        private static StreamResponse CreateStreamResponse()
        {
            var sResponse = new StreamResponse();
            sResponse.Stream = new MemoryStream();
            sResponse.Br = new BusinessResult();
            return sResponse;
        }

        private BusinessResult<TOut> ExecuteRequest<TOut>(HttpWebRequest request, out Dictionary<string, string> responseHeaders)
        {
            var br = new BusinessResult<TOut>();
            responseHeaders = null;
            try
            {
                Trace.WriteLine("WebApiBaseRequestLauncher.ExecuteRequest<TOut>.", TraceLevel.Info);
                // The delegate runs only for an expected status. Non-success statuses make
                // GetResponse throw a WebException, which the catch below turns into errors.
                ExecuteRequestInternal(request, br, readValueAction: (response, brToFill, headerResponse) =>
                {
                    using (var receiveStream = response.GetResponseStream())
                    using (var sr = new StreamReader(receiveStream))
                    {
                        string jsonText = sr.ReadToEnd();
                        var jsonResponse = JsonConvert.DeserializeObject<TOut>(jsonText);
                        brToFill.Value = jsonResponse;
                    }
                    // Fills br, the same instance as brToFill, with any warnings the server sent
                    // in the response headers.
                    FillBusinessResultFromResponseHeader(response, br, headerResponse);
                }, out responseHeaders);
            }
            catch (WebException ex)
            {
                Trace.Write(ex, "WebApiBaseRequestLauncher.ExecuteRequest<TOut>, pour la requête " + request.Address, TraceLevel.Critical);
                ManageException(ex, br);
            }
            return br;
        }

        private StreamResponse ExecuteRequest(HttpWebRequest request, out Dictionary<string, string> responseHeaders)
        {
            var sResponse = CreateStreamResponse();
            // Kept separate from sResponse.Stream and assigned at the end, so even a failed call
            // returns this, possibly empty, stream.
            var stream2 = new MemoryStream();
            responseHeaders = null;
            try
            {
                ExecuteRequestInternal(request, stream2, readValueAction: (response, stream, headerResponse) =>
                {
                    using (Stream stream1 = response.GetResponseStream())
                    {
                        StreamHelper.CopyStream(stream1, stream);
                        // Rewinds the copy, so the caller reads the body from the start.
                        stream.Position = 0;
                    }
                    FillBusinessResultFromResponseHeader(response, sResponse.Br, headerResponse);
                }, out responseHeaders);
            }
            catch (WebException webEx)
            {
                ManageException(webEx, sResponse.Br);
            }
            sResponse.Stream = stream2;
            return sResponse;
        }

        /// <summary>
        /// Shared by both ExecuteRequest variants: it collects the response headers, then passes
        /// the response to readValueAction only when there is a body worth reading.
        /// </summary>
        private void ExecuteRequestInternal<TResponse>(HttpWebRequest request, TResponse returnValue,
            Action<HttpWebResponse, TResponse, Dictionary<string, string>> readValueAction, out Dictionary<string, string> responseHeaders)
        {
            Trace.WriteLine("WebApiBaseRequestLauncher.ExecuteRequestInternal.", TraceLevel.Info);
            using (var response = request.GetResponse() as HttpWebResponse)
            {
                responseHeaders = new Dictionary<string, string>();
                foreach (var key in response.Headers.AllKeys)
                {
                    // Repeated header values are joined with "|"; for example, two values "a" and
                    // "b" become "a|b".
                    responseHeaders.Add(key, string.Join("|", response.Headers.GetValues(key)));
                }
                // Reads the body for the builder's expected status or for 202, but never for 204.
                // For example, if ExpectedCode() is NoContent, nothing is read and the value stays
                // at its default with no error.
                if ((response.StatusCode == HttpRequestBuilder.ExpectedCode() || response.StatusCode == HttpStatusCode.Accepted) && !(response.StatusCode == HttpStatusCode.NoContent))
                {
                    readValueAction(response, returnValue, responseHeaders);
                }
            }
            Trace.WriteLine("WebApiBaseRequestLauncher.ExecuteRequestInternal Done.", TraceLevel.Info);
        }

        private static void ManageException(WebException ex, BusinessResult brToFill)
        {
            // A WebException without a response, such as a connection failure or a timeout, has no
            // status to map, so it becomes a generic error.
            if (ex.Response != null)
            {
                FillBusinessResultFromWebExceptionResponse(ex, brToFill);
            }
            else
            {
                // cas bizarre, je positionne en technique
                brToFill.AddError(FrameworkBusinessErrorKinds.WebApiRef.OtherError, ex.Message);
            }
        }

        private static void FillBusinessResultFromWebExceptionResponse(WebException ex, BusinessResult brToFill)
        {
            // WebException.Response is read as HttpWebResponse because these requests are
            // HttpWebRequest objects.
            var response = (HttpWebResponse)ex.Response;
            // Status code http du serveur (200, 404, etc..)
            HttpStatusCode responseStatusCode = response.StatusCode;
            string description = response.StatusDescription;
            string jsonText = string.Empty;
            using (var receiveStream = ex.Response.GetResponseStream())
            using (var sr = new StreamReader(receiveStream))
            {
                jsonText = sr.ReadToEnd();
            }
            FillBusinessResultFromJsonResponse(responseStatusCode, jsonText, description, brToFill);
        }

        private static void FillBusinessResultFromResponseHeader(HttpWebResponse response, BusinessResult brRetour, Dictionary<string, string> responseHeaders)
        {
            string warningMsg;
            // Warnings are read only from 202 responses, from the BusinessWarnings header. The
            // value is URL-decoded and split on "<br>", and empty pieces are dropped. For example,
            // "a%3Cbr%3Eb" decodes to "a<br>b" and gives two warnings, "a" and "b".
            if (response is { StatusCode: HttpStatusCode.Accepted } && responseHeaders != null
                && responseHeaders.TryGetValue("BusinessWarnings", out warningMsg) && !string.IsNullOrEmpty(warningMsg))
            {
                string[] warnings = (Uri.UnescapeDataString(warningMsg) ?? "").Split(new[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string warning in warnings)
                {
                    brRetour.AddWarning(FrameworkBusinessErrorKinds.WebApiRef.OtherWarning, warning);
                }
            }
        }

        internal static void FillBusinessResultFromJsonResponse(HttpStatusCode responseStatusCode, string jsonContent, string reason, BusinessResult brToFill)
        {
            //En cas de non spécification dans l'API, le code retour associé est BadRequest. (ie throw new NotImplementedException/NotSupportedException)
            switch (responseStatusCode)
            {
                // This error kind is what HasUnauthorizedError looks for, so a 401 anywhere leads
                // to the token-clearing retry.
                case HttpStatusCode.Unauthorized:
                    brToFill.AddError(FrameworkBusinessErrorKinds.WebApiRef.UnauthorizedError, reason);
                    break;
                case HttpStatusCode.NotFound:
                    brToFill.AddError(FrameworkBusinessErrorKinds.WebApiRef.NotFoundError, reason);
                    break;
                // Server errors keep the raw body next to the reason phrase, to help diagnosis.
                case HttpStatusCode.InternalServerError:
                    brToFill.AddError(FrameworkBusinessErrorKinds.WebApiRef.InternalServerError, reason + Environment.NewLine + jsonContent);
                    break;
                case HttpStatusCode.BadRequest:
                    // Expects the BusinessResult JSON requested by the Expect-BadRequest header. A
                    // body that is not JSON throws here; that exception is caught in
                    // LaunchRequestInternal on the synchronous paths.
                    var brRetour = JsonConvert.DeserializeObject<BusinessResult>(jsonContent);
                    //There was an exception
                    if (brRetour != null && brRetour.Violations.Any())
                    {
                        brToFill.Merge(brRetour);
                    }
                    else
                    {
                        // Used when the body held no BusinessResult with violations, for example a
                        // plain 400 from the web framework.
                        brToFill.AddError(FrameworkBusinessErrorKinds.WebApiRef.BadRequest, reason);
                    }
                    break;
                default:
                    brToFill.AddError(FrameworkBusinessErrorKinds.WebApiRef.OtherError, reason + Environment.NewLine + jsonContent);
                    break;
            }
        }

        /// <summary>
        /// The operands short-circuit, so the counter is incremented only for an Unauthorized
        /// failure without custom authentication. Post-increment allows two retries: 0&lt;2 and
        /// 1&lt;2 pass, then 2&lt;2 fails. The counter is never reset, so the budget covers every
        /// launch made on this instance.
        /// </summary>
        private bool ShouldReauthenticate(BusinessResult br)
        {
            return !_useCustomAuthentication
                   && !br.IsSuccess
                   && HasUnauthorizedError(br)
                   && _authenticationRetryPerformed++ < 2;
        }

        private static bool HasUnauthorizedError(BusinessResult br)
        {
            bool hasUnauthorizedError = false;
            // Stops at the first UnauthorizedError. Warnings and other error kinds never trigger a
            // retry.
            foreach (var error in br.AllErrors())
            {
                if (error.ErrorKind == FrameworkBusinessErrorKinds.WebApiRef.UnauthorizedError)
                {
                    hasUnauthorizedError = true;
                    break;
                }
            }

            return hasUnauthorizedError;
        }

        #endregion
        #endregion
    }
}
