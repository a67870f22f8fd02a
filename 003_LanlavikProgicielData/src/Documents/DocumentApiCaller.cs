/*
 * Calls the document platform's HTTP API to store files, replace files, register URLs, resolve
 * references and download content. Every non-success response or HttpRequestException becomes a
 * BusinessResult error instead of an exception. Each public method follows the same path: start an
 * Activity, put its traceparent on the shared client, build a request carrying a bearer token
 * (except GetStreamAsync), send it, and on failure map the response through a Translate…Errors
 * chain before stopping the activity as failed. Each chain applies TranslateCommonErrors first,
 * then route-specific reason codes, and falls back to TranslateGenericErrors, so a failed response
 * always yields at least one violation.
 */
using Lanlavik.Data;
using Lanlavik.Diagnostics;
using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.Progiciel.Data.Documents.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Lanlavik.Progiciel.Data.Documents
{
    /// <summary>
    /// One HttpClient is reused for every call, and the traceparent header is set on its
    /// DefaultRequestHeaders, so concurrent calls on one instance can overwrite each other's
    /// traceparent. The Authorization header is set on each request message.
    /// </summary>
    internal class DocumentApiCaller : IDocumentApiCaller
    {
        /// <summary>
        /// Static and shared by every instance, so all activities from this class report the same
        /// type and target.
        /// </summary>
        private static readonly ActivitySource DocumentPlateformSource = new ActivitySource("PFD", "Plateforme des documents");
        /// <summary>
        /// Because this starts with a slash, resolving a route against BaseAddress replaces any
        /// path the base address has and keeps only scheme, host and port.
        /// </summary>
        private const string MAIN_ROUTE = "/api/v1/documents/";
        /// <summary>
        /// Its BaseAddress is set by the constructor, and its default headers are rewritten on
        /// every call.
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Creates a new HttpClient for this caller.
        /// </summary>
        public DocumentApiCaller(string baseAddress) : this(baseAddress, new HttpClient())
        { }

        internal DocumentApiCaller(string baseAddress, HttpClient httpClient)
        {
            // Null or empty addresses throw here. A non-empty string that is not an absolute URI
            // throws UriFormatException from the Uri constructor instead.
            if (string.IsNullOrEmpty(baseAddress))
            {
                throw new ArgumentNullException(nameof(baseAddress), FrameworkResources.Instance.GetString("Documents.Common.MissingDocumentPlatformAddress"));
            }
            _httpClient = httpClient;
            _httpClient.BaseAddress = new Uri(baseAddress, UriKind.Absolute);
        }

        /// <summary>
        /// Send a document to the document platform, to store it and add a namespace link to it
        /// </summary>
        /// <param name="clientId">clientId of the application</param>
        /// <param name="groupingId">groupingId of the application</param>
        /// <param name="userLogin">UserLogin for the current request</param>
        /// <param name="documentStream">Stream of the document to send</param>
        /// <param name="metadata">Metadata of the document to send</param>
        /// <returns>Business result of the send operation, containing reference Id (on success)</returns>
        public async Task<BusinessResult<string>> SendDocumentAsync(string clientId, Guid groupingId, string userLogin, Stream documentStream, AddDocumentMetadata metadata)
        {
            // Starts as a success. It gains an error only in the non-success or exception
            // branches, and Value stays unset then.
            BusinessResult<string> br = new BusinessResult<string>();
            // Start returns the same instance, so the activity is created and opened in one
            // expression. Disposal at the end of the using block runs only after any failure Stop.
            using (Activity activity = DocumentPlateformSource.NewActivity("SendDocument").Start(""))
            {
                try
                {
                    // The metadata part is the JSON of the whole AddDocumentMetadata object, sent
                    // by StringContent with its default text/plain type.
                    StringContent metadataContent = new StringContent(JsonConvert.SerializeObject(metadata));
                    StreamContent streamContent = new StreamContent(documentStream);
                    // An unparsable MimeType throws FormatException here. That is not an
                    // HttpRequestException, so it leaves the method instead of becoming a business
                    // error.
                    streamContent.Headers.ContentType = MediaTypeHeaderValue.Parse(metadata.MimeType);

                    // The trace header must be set before sending, because it travels as a
                    // client-wide default header; the token travels on the request itself.
                    SetTraceParentInHeader(activity);

                    // The route is relative; HttpClient combines it with BaseAddress when the
                    // request is sent.
                    Uri apiRoute = BuildRouteSendDocument(clientId, groupingId);
                    HttpRequestMessage request = CreateAuthorizedRequest(HttpMethod.Post, apiRoute, clientId, groupingId, userLogin);
                    // Two multipart parts: the JSON under the name metadata, and the file under
                    // the name file, with TechnicalName as its file name.
                    request.Content = new MultipartFormDataContent{
                            { metadataContent, "metadata" },
                            { streamContent, "file", metadata.TechnicalName }
                        };
                    // A non-success status does not throw. Only transport failures raise
                    // HttpRequestException and reach the catch below.
                    HttpResponseMessage response = await _httpClient.SendAsync(request).ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        // The body is returned as-is as the reference id, with no JSON
                        // deserialization.
                        br.Value = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        br.Merge(await TranslateSendDocumentErrorsAsync(response).ConfigureAwait(false));
                        // Violations[0] always exists here, because the translation chain adds at
                        // least one error for any non-success response. Its kind becomes the
                        // activity's result code.
                        activity.Stop(false, br.Violations[0].ErrorKind.ToString(CultureInfo.InvariantCulture));
                    }
                }
                catch (HttpRequestException e)
                {
                    // Builds a multi-line diagnostic with the base address, a route rebuilt from
                    // the arguments, and each metadata field.
                    StringBuilder exceptionInformation = new StringBuilder();
                    exceptionInformation.Append(nameof(DocumentApiCaller));
                    exceptionInformation.Append('.');
                    exceptionInformation.AppendLine(nameof(SendDocumentAsync));
                    exceptionInformation.Append("Base address : ");
                    exceptionInformation.AppendLine(_httpClient.BaseAddress.ToString());
                    exceptionInformation.Append("API route : ");
                    exceptionInformation.AppendLine(BuildRouteSendDocument(clientId, groupingId).ToString());
                    exceptionInformation.AppendLine("Metadata : ");
                    exceptionInformation.Append("DisplayName : ");
                    exceptionInformation.AppendLine(metadata.DisplayName);
                    exceptionInformation.Append("TechnicalName : ");
                    exceptionInformation.AppendLine(metadata.TechnicalName);
                    exceptionInformation.Append("Extension : ");
                    exceptionInformation.AppendLine(metadata.Extension);
                    exceptionInformation.Append("SizeInBytes : ");
                    exceptionInformation.AppendLine(metadata.SizeInBytes.ToString(CultureInfo.InvariantCulture));
                    exceptionInformation.Append("ExpiredOn : ");
                    exceptionInformation.AppendLine(metadata.ExpiredOn.ToString());
                    exceptionInformation.Append("MimeType : ");
                    exceptionInformation.AppendLine(metadata.MimeType);
                    // The exception is traced at error level and not rethrown; the method still
                    // returns normally with a business error.
                    Trace.Write(e, exceptionInformation.ToString(), TraceLevel.Error, ExceptionUserImpact.OperationAborted);
                    // Stopping as failed clears the activity handle, so the later disposal does
                    // not overwrite this outcome with success.
                    activity.Stop(false, FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError.ToString(CultureInfo.InvariantCulture));
                    br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError, FrameworkResources.Instance.GetString("Documents.Common.UnexpectedConnectionError"));
                }
            }
            return br;
        }

        private static Uri BuildRouteSendDocument(string clientId, Guid groupingId)
        {
            // Example: clientId abc gives /api/v1/documents/client/abc/grouping/{id}/document,
            // with the grouping Guid in its default hyphenated form. clientId is inserted
            // unescaped.
            var uri = string.Format(CultureInfo.InvariantCulture, "{0}client/{1}/grouping/{2}/document", MAIN_ROUTE, clientId, groupingId.ToString());
            return new Uri(uri, UriKind.Relative);
        }

        private static async Task<BusinessResult> TranslateSendDocumentErrorsAsync(HttpResponseMessage response)
        {
            BusinessResult br = new BusinessResult();
            // Reasons are extracted first, which reads the body when it is problem+json, even if a
            // common error then ends the translation.
            string reasons = await ExtractReasonsAsync(response).ConfigureAwait(false);
            br.Merge(TranslateCommonErrors(response));
            // A common error takes priority and ends the translation as soon as one applies.
            if (!br.IsSuccess) { return br; }

            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // Codes are matched as plain substrings in the order checked. When the reason text
                // holds several codes, only the first matching branch adds its error.
                if (reasons.Contains("30000021"))
                {
                    br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnsupportedFile, FrameworkResources.Instance.GetString("Documents.Common.UnsupportedFile"));
                }
                else if (reasons.Contains("30000020"))
                {
                    br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.FileExceedsMaximumAllowedSize, FrameworkResources.Instance.GetString("Documents.Common.FileExceedsMaximumAllowedSize"));
                }
                else if (reasons.Contains("30000023"))
                {
                    br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.NotGroupOwnerError, FrameworkResources.Instance.GetString("Documents.Common.NotGroupOwnerError"));
                }
            }

            // Still successful only when no code matched or the status was not 400. The generic
            // translation then always adds exactly one error.
            if (br.IsSuccess)
            {
                br.Merge(TranslateGenericErrors(response, reasons));
            }

            return br;
        }

        /// <summary>
        /// Send a document to the document platform, to store it and replace it to an existing reference
        /// </summary>
        /// <param name="clientId">clientId of the application</param>
        /// <param name="referenceId">GUID of the existing document</param>
        /// <param name="userLogin">UserLogin for the current request</param>
        /// <param name="documentStream">Stream of the document to send</param>
        /// <param name="metadata">Update Metadata of the document</param>
        /// <returns>Business result of the send operation, containing new document metadata (on success)</returns>
        public async Task<BusinessResult<UpdatedDocumentMetadata>> SendDocumentUpdateAsync(string clientId, string referenceId, string userLogin, Stream documentStream, UpdateDocumentMetadata metadata)
        {
            BusinessResult<UpdatedDocumentMetadata> br = new BusinessResult<UpdatedDocumentMetadata>();
            using (Activity activity = DocumentPlateformSource.NewActivity("SendDocumentUpdate").Start(""))
            {
                try
                {
                    StringContent metadataContent = new StringContent(JsonConvert.SerializeObject(metadata));
                    // Same multipart layout as SendDocumentAsync, but the file name and content
                    // type come from the existing document's metadata.
                    StreamContent streamContent = new StreamContent(documentStream);
                    streamContent.Headers.ContentType = MediaTypeHeaderValue.Parse(metadata.ExistingMimeType);
                    MultipartFormDataContent multipartContent = new MultipartFormDataContent{
                        { metadataContent, "metadata" },
                        { streamContent, "file", metadata.ExistingTechnicalName }
                    };

                    SetTraceParentInHeader(activity);

                    Uri apiRoute = BuildRouteSendDocumentUpdate(clientId, referenceId);
                    // The update token carries no grouping id, only client and user.
                    HttpRequestMessage request = CreateAuthorizedRequest(HttpMethod.Post, apiRoute, clientId, null, userLogin);
                    request.Content = multipartContent;
                    HttpResponseMessage response = await _httpClient.SendAsync(request).ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        string serializedResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // The body is deserialized into UpdatedDocumentMetadata. Malformed JSON
                        // throws here and is not turned into a business error.
                        br.Value = (UpdatedDocumentMetadata)JsonConvert.DeserializeObject(serializedResponse, typeof(UpdatedDocumentMetadata));
                    }
                    else
                    {
                        // Update failures share the send-document mapping, including the 400
                        // reason codes.
                        br.Merge(await TranslateSendDocumentErrorsAsync(response).ConfigureAwait(false));
                        activity.Stop(false, br.Violations[0].ErrorKind.ToString(CultureInfo.InvariantCulture));
                    }
                }
                catch (HttpRequestException e)
                {
                    StringBuilder exceptionInformation = new StringBuilder();
                    exceptionInformation.Append(nameof(DocumentApiCaller));
                    exceptionInformation.Append('.');
                    exceptionInformation.AppendLine(nameof(SendDocumentUpdateAsync));
                    exceptionInformation.Append("Base address : ");
                    exceptionInformation.AppendLine(_httpClient.BaseAddress.ToString());
                    exceptionInformation.Append("API route : ");
                    exceptionInformation.AppendLine(BuildRouteSendDocumentUpdate(clientId, referenceId).ToString());
                    exceptionInformation.AppendLine("Metadata : ");
                    exceptionInformation.Append("NewDisplayName : ");
                    exceptionInformation.AppendLine(metadata.NewDisplayName);
                    exceptionInformation.Append("NewExpiredOn : ");
                    exceptionInformation.AppendLine(metadata.NewExpiredOn.ToString());
                    exceptionInformation.Append("ExistingTechnicalName : ");
                    exceptionInformation.AppendLine(metadata.ExistingTechnicalName);
                    exceptionInformation.Append("ExistingExtension : ");
                    exceptionInformation.AppendLine(metadata.ExistingExtension);
                    exceptionInformation.Append("ExistingMimeType : ");
                    exceptionInformation.AppendLine(metadata.ExistingMimeType);
                    Trace.Write(e, exceptionInformation.ToString(), TraceLevel.Error, ExceptionUserImpact.OperationAborted);
                    activity.Stop(false, FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError.ToString(CultureInfo.InvariantCulture));
                    br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError, FrameworkResources.Instance.GetString("Documents.Common.UnexpectedConnectionError"));
                }
            }
            return br;
        }

        private static Uri BuildRouteSendDocumentUpdate(string clientId, string referenceId)
        {
            // Example: clientId abc and referenceId r1 give
            // /api/v1/documents/client/abc/reference/r1/update. referenceId is inserted as given,
            // unescaped.
            var uri = string.Format(CultureInfo.InvariantCulture, "{0}client/{1}/reference/{2}/update", MAIN_ROUTE, clientId, referenceId);
            return new Uri(uri, UriKind.Relative);
        }

        /// <summary>
        /// Add a url to the document platform
        /// </summary>
        /// <param name="clientId">clientId of the application</param>
        /// <param name="groupingId">groupingId of the application</param>
        /// <param name="userLogin">UserLogin for the current request</param>
        /// <param name="url">Url to save to the platform</param>
        /// <param name="displayName">DisplayName of the url to save to the platform</param>
        /// <returns>Business result of the add url operation, containing reference Id (on success)</returns>
        public async Task<BusinessResult<string>> AddUrlAsync(string clientId, Guid groupingId, string userLogin, string url, string displayName)
        {
            BusinessResult<string> br = new BusinessResult<string>();
            using (Activity activity = DocumentPlateformSource.NewActivity("AddUrl").Start(""))
            {
                try
                {
                    // The traceparent must be placed before sending, since it rides on the
                    // client's default headers rather than on this request.
                    SetTraceParentInHeader(activity);

                    HttpRequestMessage request = CreateAuthorizedRequest(HttpMethod.Post, BuildRouteAddUrl(clientId, groupingId), clientId, groupingId, userLogin);
                    // The body is a JSON object with Url and DisplayName, sent as UTF-8
                    // application/json.
                    request.Content = new StringContent(
                        JsonConvert.SerializeObject(new AddUrlParametersDto { Url = url, DisplayName = displayName }),
                        Encoding.UTF8,
                        "application/json");
                    HttpResponseMessage response = await _httpClient.SendAsync(request).ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        br.Value = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        // URL registration errors use the get-URL mapping, so a 404 carrying the
                        // reference code becomes ReferenceNotFound.
                        br.Merge(await TranslateGetUrlErrorsAsync(response).ConfigureAwait(false));
                        activity.Stop(false, br.Violations[0].ErrorKind.ToString(CultureInfo.InvariantCulture));
                    }
                }
                catch (HttpRequestException e)
                {
                    StringBuilder exceptionInformation = new StringBuilder();
                    exceptionInformation.Append(nameof(DocumentApiCaller));
                    exceptionInformation.Append('.');
                    exceptionInformation.AppendLine(nameof(AddUrlAsync));
                    exceptionInformation.Append("BaseAddress : ");
                    exceptionInformation.AppendLine(_httpClient.BaseAddress.ToString());
                    exceptionInformation.Append("RequestUri : ");
                    exceptionInformation.AppendLine(BuildRouteAddUrl(clientId, groupingId).ToString());
                    exceptionInformation.Append("URL : ");
                    exceptionInformation.AppendLine(url);
                    exceptionInformation.Append("Display name : ");
                    exceptionInformation.AppendLine(displayName);
                    Trace.Write(e, exceptionInformation.ToString(), TraceLevel.Error, ExceptionUserImpact.OperationAborted);
                    activity.Stop(false, FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError.ToString(CultureInfo.InvariantCulture));
                    br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError, FrameworkResources.Instance.GetString("Documents.Common.UnexpectedConnectionError"));
                }
            }

            return br;
        }

        private static Uri BuildRouteAddUrl(string clientId, Guid groupingId)
        {
            // Built like BuildRouteSendDocument, but ending in /url instead of /document.
            var uri = string.Format(CultureInfo.InvariantCulture, "{0}client/{1}/grouping/{2}/url", MAIN_ROUTE, clientId, groupingId.ToString());
            return new Uri(uri, UriKind.Relative);
        }

        /// <summary>
        /// Retrieve a document reference from its referenceId to get it after (stream for documents, url for urls)
        /// </summary>
        /// <param name="clientId">clientId of the application</param>
        /// <param name="userLogin">UserLogin for the current request</param>
        /// <param name="referenceId">Id of the reference</param>
        /// <returns>Business result of the get document operation, containing document reference (on success)</returns>
        public async Task<BusinessResult<DocumentReference>> GetUrlAsync(string clientId, string userLogin, string referenceId)
        {
            BusinessResult<DocumentReference> br = new BusinessResult<DocumentReference>();
            using (Activity activity = DocumentPlateformSource.NewActivity("GetUrl").Start(""))
            {
                try
                {
                    SetTraceParentInHeader(activity);

                    // Kept as a string and resolved against BaseAddress when sent.
                    string url = BuildRouteGetUrl(clientId, referenceId);
                    // The token carries client and user but no grouping.
                    HttpRequestMessage request = CreateAuthorizedRequest(HttpMethod.Get, new Uri(url, UriKind.Relative), clientId, null, userLogin);
                    HttpResponseMessage response = await _httpClient.SendAsync(request).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        string serializedResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // The JSON body becomes a DocumentReference. Malformed JSON throws and is
                        // not turned into a business error.
                        br.Value = (DocumentReference)JsonConvert.DeserializeObject(serializedResponse, typeof(DocumentReference));
                    }
                    else
                    {
                        br.Merge(await TranslateGetUrlErrorsAsync(response).ConfigureAwait(false));
                        activity.Stop(false, br.Violations[0].ErrorKind.ToString(CultureInfo.InvariantCulture));
                    }
                }
                catch (HttpRequestException e)
                {
                    StringBuilder exceptionInformation = new StringBuilder();
                    exceptionInformation.Append(nameof(DocumentApiCaller));
                    exceptionInformation.Append('.');
                    exceptionInformation.AppendLine(nameof(GetUrlAsync));
                    exceptionInformation.Append("Base address : ");
                    exceptionInformation.AppendLine(_httpClient.BaseAddress.ToString());
                    exceptionInformation.Append("API route : ");
                    exceptionInformation.AppendLine(BuildRouteGetUrl(clientId, referenceId));
                    exceptionInformation.Append("referenceId : ");
                    exceptionInformation.AppendLine(referenceId);
                    Trace.Write(e, exceptionInformation.ToString(), TraceLevel.Error, ExceptionUserImpact.OperationAborted);
                    activity.Stop(false, FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError.ToString(CultureInfo.InvariantCulture));
                    br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError, FrameworkResources.Instance.GetString("Documents.Common.UnexpectedConnectionError"));
                }
            }

            return br;
        }

        private static string BuildRouteGetUrl(string clientId, string referenceId)
        {
            // Example: clientId abc and referenceId r1 give
            // /api/v1/documents/client/abc/reference/r1/document, returned as a string.
            return string.Format(CultureInfo.InvariantCulture, "{0}client/{1}/reference/{2}/document", MAIN_ROUTE, clientId, referenceId);
        }

        /// <summary>
        /// Shared by AddUrlAsync and GetUrlAsync.
        /// </summary>
        private static async Task<BusinessResult> TranslateGetUrlErrorsAsync(HttpResponseMessage response)
        {
            BusinessResult br = new BusinessResult();
            string reasons = await ExtractReasonsAsync(response).ConfigureAwait(false);
            br.Merge(TranslateCommonErrors(response));
            if (!br.IsSuccess) { return br; }

            // Needs both a 404 and the code in the reason text. A 404 without problem+json was
            // already mapped by the common check. A problem+json 404 without the code falls
            // through to UnexpectedError with the reason phrase.
            if (response.StatusCode == HttpStatusCode.NotFound && reasons.Contains("30000003"))
            {
                br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.ReferenceNotFound, FrameworkResources.Instance.GetString("Documents.Common.ReferenceNotFound"));
            }

            if (br.IsSuccess)
            {
                br.Merge(TranslateGenericErrors(response, reasons));
            }

            return br;
        }

        /// <summary>
        /// Downloads raw content from the given url with only the traceparent header set; unlike
        /// the other calls, no bearer token is attached.
        /// </summary>
        public async Task<BusinessResult<Stream>> GetStreamAsync(string url)
        {
            BusinessResult<Stream> br = new BusinessResult<Stream>();
            using (Activity activity = DocumentPlateformSource.NewActivity("GetStream").Start(""))
            {
                try
                {
                    // Any default Authorization header is removed so no token is sent with this
                    // request.
                    _httpClient.DefaultRequestHeaders.Remove("Authorization");
                    SetTraceParentInHeader(activity);

                    // Uses GetAsync directly instead of CreateAuthorizedRequest. A relative url
                    // resolves against BaseAddress; an absolute one is used as is.
                    HttpResponseMessage response = await _httpClient.GetAsync(url).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        // With GetAsync's default completion option the content is already
                        // buffered. The response is not disposed, and the stream is handed to the
                        // caller.
                        br.Value = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        // Stream errors follow the same rules as GetUrlAsync.
                        br.Merge(await TranslateGetStreamErrorsAsync(response).ConfigureAwait(false));
                        activity.Stop(false, br.Violations[0].ErrorKind.ToString(CultureInfo.InvariantCulture));
                    }
                }
                catch (HttpRequestException e)
                {
                    StringBuilder exceptionInformation = new StringBuilder();
                    exceptionInformation.Append(nameof(DocumentApiCaller));
                    exceptionInformation.Append('.');
                    exceptionInformation.AppendLine(nameof(GetStreamAsync));
                    exceptionInformation.Append("Base address : ");
                    exceptionInformation.AppendLine(_httpClient.BaseAddress.ToString());
                    exceptionInformation.Append("URL : ");
                    exceptionInformation.AppendLine(url);
                    Trace.Write(e, exceptionInformation.ToString(), TraceLevel.Error, ExceptionUserImpact.OperationAborted);
                    activity.Stop(false, FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError.ToString(CultureInfo.InvariantCulture));
                    br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedConnectionError, FrameworkResources.Instance.GetString("Documents.Common.UnexpectedConnectionError"));
                }
            }

            return br;
        }

        /// <summary>
        /// Same steps as TranslateGetUrlErrorsAsync: common errors first, then ReferenceNotFound
        /// for a 404 with the code, otherwise the generic fallback.
        /// </summary>
        private static async Task<BusinessResult> TranslateGetStreamErrorsAsync(HttpResponseMessage response)
        {
            BusinessResult br = new BusinessResult();
            string reasons = await ExtractReasonsAsync(response).ConfigureAwait(false);
            br.Merge(TranslateCommonErrors(response));
            if (!br.IsSuccess) { return br; }

            if (response.StatusCode == HttpStatusCode.NotFound && reasons.Contains("30000003"))
            {
                br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.ReferenceNotFound, FrameworkResources.Instance.GetString("Documents.Common.ReferenceNotFound"));
            }

            if (br.IsSuccess)
            {
                br.Merge(TranslateGenericErrors(response, reasons));
            }

            return br;
        }

        /// <summary>
        /// Adds at most one error, chosen by status: 401, 500, 413, or a 404 whose body is not
        /// problem+json. Any other status yields an empty, successful result, so the caller goes on
        /// to its own checks.
        /// </summary>
        private static BusinessResult TranslateCommonErrors(HttpResponseMessage response)
        {
            BusinessResult br = new BusinessResult();
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.Unauthorized, FrameworkResources.Instance.GetString("Documents.Common.Unauthorized"));
            }
            else if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.InternalError, FrameworkResources.Instance.GetString("Documents.Common.InternalServerError"));
            }
            else if (response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
            {
                br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.FileExceedsMaximumAllowedSize, FrameworkResources.Instance.GetString("Documents.Common.FileExceedsMaximumAllowedSize"));
            }
            else if (response.StatusCode == HttpStatusCode.NotFound & !HasProblemDetail(response))
            {
                br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.OrchestratorServiceUnavailableError, FrameworkResources.Instance.GetString("Documents.Common.OrchestratorServiceUnavailableError"));
            }

            return br;
        }

        /// <summary>
        /// Always adds exactly one error: RequestError for 400, and UnexpectedError with the reason
        /// phrase for any other status.
        /// </summary>
        private static BusinessResult TranslateGenericErrors(HttpResponseMessage response, string allReasons)
        {
            BusinessResult br = new BusinessResult();
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // Example: reasons A-x;B-y give the detail A; B; since each piece keeps the text
                // before its first hyphen. Pieces with no hyphen, or starting with one, are
                // dropped, so the detail can be empty.
                string[] reasonList = allReasons.Split(';');
                string allReason = string.Empty;
                foreach (var reason in reasonList)
                {
                    int indexOfReasonEnd = reason.IndexOf('-');
                    if (indexOfReasonEnd > 0)
                    {
                        allReason += reason.Substring(0, indexOfReasonEnd) + "; ";
                    }
                }
                br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.RequestError, FrameworkResources.Instance.GetString("Documents.Common.RequestError"), allReason);
            }
            else
            {
                br.AddError(FrameworkBusinessErrorKinds.ClientDocumentPlatformRef.UnexpectedError, FrameworkResources.Instance.GetString("Documents.Common.UnexpectedError"), response.ReasonPhrase);
            }
            return br;
        }

        private static async Task<string> ExtractReasonsAsync(HttpResponseMessage response)
        {
            // Starts from the reason phrase, or empty when that is null, so callers can use
            // Contains without a null check.
            string reasons = response.ReasonPhrase ?? string.Empty;
            // Only problem+json bodies are read, and their Detail, when present, replaces the
            // reason phrase entirely.
            if (HasProblemDetail(response))
            {
                var serializedResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // Malformed JSON throws from here, and the callers' HttpRequestException handlers
                // do not catch it.
                var problem = (ProblemDetails)JsonConvert.DeserializeObject(serializedResponse, typeof(ProblemDetails));
                if (problem != null && problem.Detail != null)
                {
                    reasons = problem.Detail;
                }
            }
            return reasons;
        }

        private static bool HasProblemDetail(HttpResponseMessage response)
        {
            // Matches any media type containing problem+json, such as application/problem+json. A
            // missing Content-Type counts as no problem details.
            return response.Content.Headers.ContentType != null && response.Content.Headers.ContentType.MediaType != null && response.Content.Headers.ContentType.MediaType.Contains("problem+json");
        }

        private static HttpRequestMessage CreateAuthorizedRequest(HttpMethod method, Uri requestUri, string clientId, Guid? groupingId, string userLogin)
        {
            // The token is set on this request only, scoped to client, optional grouping and user.
            HttpRequestMessage request = new HttpRequestMessage(method, requestUri);
            // A new token is generated for every request rather than stored on the client.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", TokenBuilder.GenerateToken(clientId, groupingId, userLogin));
            return request;
        }

        private void SetTraceParentInHeader(Activity activity)
        {
            // Remove comes first because Add appends, which would leave the previous call's value
            // beside the new one.
            _httpClient.DefaultRequestHeaders.Remove("traceparent");
            _httpClient.DefaultRequestHeaders.Add("traceparent", activity.GetTraceParent());
        }
    }

    /// <summary>
    /// Shape of an RFC 7807 problem details body. Only Detail is read, by ExtractReasonsAsync.
    /// </summary>
    public class ProblemDetails
    {
        public ProblemDetails() { }
        public string Type { get; set; }
        public string Title { get; set; }
        public int? Status { get; set; }
        public string Detail { get; set; }
        public string Instance { get; set; }
        /// <summary>
        /// Has no setter or initializer, so nothing here assigns it.
        /// </summary>
        public IDictionary<string, object> Extensions { get; }
    }
}
