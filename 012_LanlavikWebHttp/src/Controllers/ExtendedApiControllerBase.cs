namespace Lanlavik.Web.Http.Controllers
{
    using Lanlavik.Configuration;
    using Lanlavik.Data;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web.Http;
    using System.Web.Http.Controllers;
    using Diagnostics;
    using Newtonsoft.Json;

    ///<summary>
    /// Represents the base type composing any Lanlavik Web API controller.
    /// </summary>
    public class ExtendedApiControllerBase<TContext> : ApiController where TContext : HttpRequestContextBase
    {
        #region Fields

        /// <summary>
        /// Letter-dash-letter codes such as fr-FR. The first header value must match exactly once,
        /// and then the whole value, not just the match, goes to CultureInfo.
        /// </summary>
        private const string _culturePattern = "(([A-Za-z])+-([A-Za-z])+)";
        /// <summary>
        /// Separates the violation messages from the dumped request in the trace text.
        /// </summary>
        private const string _errorSeparator = "\r\nin :\r\n";

        #endregion

        #region Public Properties

        /// <summary>
        /// Stays null when authentication is on and an Authorization header is present, or when no
        /// clientContext header was sent.
        /// </summary>
        public TContext HttpRequestContext { get; private set; }

        #endregion

        #region Methods

        protected override void Initialize(HttpControllerContext controllerContext)
        {
            Requires.NotNull(controllerContext, nameof(controllerContext));

            // Must run first because it sets Request, which the checks below read.
            base.Initialize(controllerContext);

            // The context is read from the clientContext header only when authentication is off or
            // the request has no Authorization header.
            if (AuthenticationDeactivated() || Request.Headers.Authorization == null)
            {
                HttpRequestContext = CreateHttpRequestContext(controllerContext.Request.Headers);
            }

            InitializeCurrentCulture();
        }

        private static bool AuthenticationDeactivated()
        {
            // A missing setting counts as deactivated.
            return SetupParameters.Default.Client.ActivateWebAPIAuthentication == null || SetupParameters.Default.Client.ActivateWebAPIAuthentication.Value == false;
        }

        private static TContext CreateHttpRequestContext(HttpRequestHeaders headers)
        {
            TContext httpRequestContext = default(TContext);

            // Only the first clientContext value is used; any further values are ignored.
            if (headers.TryGetValues("clientContext", out var clientContextHeaders))
            {
                var clientCtxt = clientContextHeaders.GetEnumerator();
                clientCtxt.MoveNext();
                // Malformed JSON throws here and so makes controller initialization fail.
                httpRequestContext = JsonConvert.DeserializeObject<TContext>(clientCtxt.Current);

                if (httpRequestContext != null)
                {
                    // Assigned after deserialization, so Accept-Language overrides any Language
                    // sent in the JSON.
                    httpRequestContext.Language = GetRequestCultureInfo(headers);
                }
            }

            return httpRequestContext;
        }

        private void InitializeCurrentCulture()
        {
            // Sets both UI and formatting cultures of the current thread; the culture is fr-FR
            // when the header gives none.
            CultureInfo culture = GetRequestCultureInfo(Request.Headers);

            if (culture != null)
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        protected static CultureInfo GetRequestCultureInfo(HttpRequestHeaders headers)
        {
            Requires.NotNull(headers, nameof(headers));

            // Kept when the header is missing, does not match the pattern exactly once, or names a
            // culture unknown to .NET.
            CultureInfo culture = new CultureInfo("fr-FR"); // Par défaut
            headers.TryGetValues("Accept-Language", out var values);

            if (values != null && !string.IsNullOrEmpty(values.FirstOrDefault()) && Regex.Matches(values.FirstOrDefault(), _culturePattern).Count == 1)
            {
                try
                {
                    culture = new CultureInfo(values.FirstOrDefault());
                }
                catch (CultureNotFoundException)
                {
                    // Le navigateur peut envoyer un code culture inconnu du .NET framework
                    // Si le code n'est pas reconnu, on utilise la culture par défaut
                }
            }

            return culture;
        }

        #endregion

        #region Helpers

        #region HttpGet

        protected IHttpActionResult HttpGetResult<T>(BusinessResult<T> br)
        {
            Requires.NotNull(br, nameof(br));

            // Order matters: a failure gives 400, then a null value gives 404 even when warnings
            // exist.
            if (!br.IsSuccess)
            {
                /*
                 * Should Return BadRequest, 
                 * but as the internal call is an Interception of the method into two call the BusinessException is lost.
                 * As we can't have an async method as the Web API controller does not support them.
                 * So BadRequest<T> is the result
                 */
                return BadRequest(br);
            }

            if (br.Value == null)
            {
                Trace(HttpStatusCode.NotFound, Request.ToString());
                return NotFound();
            }

            // Warnings turn the 200 into 202 Accepted, with the value sent as JSON.
            if (!br.AllWarnings().IsEmpty())
            {
                return WithWarnings(br);
            }

            return Ok(br.Value);
        }

        #endregion

        #region HttpPut

        protected IHttpActionResult HttpPutResult(BusinessResult br)
        {
            Requires.NotNull(br, nameof(br));

            // Wrapping in BusinessResult<object> lets one generic path handle non-generic results.
            var result = new BusinessResult<object>();
            result.Merge(br); //Not the most performant way to do it BUT usefull if Business result change, no change has to be done to business result merging

            return HttpPutResult(result);
        }

        protected IHttpActionResult HttpPutResult<T>(BusinessResult<T> br)
        {
            Requires.NotNull(br, nameof(br));

            if (!br.IsSuccess)
            {
                /*
                 * Should Return BadRequest, 
                 * but as the internal call is an Interception of the method into two call the BusinessException is lost.
                 * As we can't have an async method as the Web API controller does not support them.
                 * So BadRequest<T> is the result
                 */
                return BadRequest(br);
            }

            // Unlike GET, warnings are checked before the null value, so a null value with
            // warnings gives 202 rather than 204.
            if (!br.AllWarnings().IsEmpty())
            {
                return WithWarnings(br);
            }

            // A null value gives 204 No Content; otherwise the answer is 200 with the value.
            if (br.Value == null) { return NoContent(); }

            return Ok(br.Value);
        }

        #endregion

        #region Http Patch

        protected IHttpActionResult HttpPatchResult(BusinessResult br)
        {
            Requires.NotNull(br, nameof(br));

            var result = new BusinessResult<object>();
            result.Merge(br); //Not the most performant way to do it BUT usefull if Business result change, no change has to be done to business result merging

            return HttpPatchResult(result);
        }

        /// <summary>
        /// Same order as HttpPutResult&lt;T&gt;: failure, warnings, null value, value.
        /// </summary>
        protected IHttpActionResult HttpPatchResult<T>(BusinessResult<T> br)
        {
            Requires.NotNull(br, nameof(br));

            if (!br.IsSuccess)
            {
                /*
                 * Should Return BadRequest, 
                 * but as the internal call is an Interception of the method into two call the BusinessException is lost.
                 * As we can't have an async method as the Web API controller does not support them.
                 * So BadRequest<T> is the result
                 */
                return BadRequest(br);
            }

            if (!br.AllWarnings().IsEmpty())
            {
                return WithWarnings(br);
            }

            if (br.Value == null) { return NoContent(); }

            return Ok(br.Value);
        }

        #endregion

        #region Http Delete

        protected IHttpActionResult HttpDeleteResult(BusinessResult br)
        {
            Requires.NotNull(br, nameof(br));

            var result = new BusinessResult<object>();
            result.Merge(br); //Not the most performant way to do it BUT usefull if Business result change, no change has to be done to business result merging

            return HttpDeleteResult(result);
        }

        /// <summary>
        /// Same order as HttpPutResult&lt;T&gt;: failure, warnings, null value, value.
        /// </summary>
        protected IHttpActionResult HttpDeleteResult<T>(BusinessResult<T> br)
        {
            Requires.NotNull(br, nameof(br));

            if (!br.IsSuccess)
            {
                /*
                 * Should Return BadRequest, 
                 * but as the internal call is an Interception of the method into two call the BusinessException is lost.
                 * As we can't have an async method as the Web API controller does not support them.
                 * So BadRequest<T> is the result
                 */
                return BadRequest(br);
            }

            if (!br.AllWarnings().IsEmpty())
            {
                return WithWarnings(br);
            }

            if (br.Value == null) { return NoContent(); }

            return Ok(br.Value);
        }

        #endregion

        #region HttpPost

        protected IHttpActionResult HttpPostResult<T>(BusinessResult<T> br)
        {
            Requires.NotNull(br, nameof(br));

            // An empty location value leaves the Location header as the request URI.
            return HttpPostResult(br, string.Empty);
        }

        protected IHttpActionResult HttpPostResult<T>(BusinessResult<T> br, int routeLocationValue)
        {
            Requires.NotNull(br, nameof(br));

            // Invariant culture writes the id with plain digits whatever the thread culture.
            return HttpPostResult(br, routeLocationValue.ToString(CultureInfo.InvariantCulture));
        }

        protected IHttpActionResult HttpPostResult<T>(BusinessResult<T> br, Guid routeLocationValue)
        {
            Requires.NotNull(br, nameof(br));

            return HttpPostResult(br, routeLocationValue.ToString());
        }

        protected IHttpActionResult HttpPostResult(BusinessResult br)
        {
            Requires.NotNull(br, nameof(br));

            var result = new BusinessResult<object>();
            result.Merge(br); //Not the most performant way to do it BUT usefull if Business result change, no change has to be done to business result merging
            return HttpPostResult(result, string.Empty);
        }

        protected IHttpActionResult HttpPostResult(BusinessResult br, int routeLocationValue)
        {
            Requires.NotNull(br, nameof(br));

            var result = new BusinessResult<object>();

            result.Merge(br); //Not the most performant way to do it BUT usefull if Business result change, no change has to be done to business result merging
            return HttpPostResult(result, routeLocationValue.ToString(CultureInfo.InvariantCulture));
        }

        protected IHttpActionResult HttpPostResult(BusinessResult br, Guid routeLocationValue)
        {
            Requires.NotNull(br, nameof(br));

            var result = new BusinessResult<object>();

            result.Merge(br); //Not the most performant way to do it BUT usefull if Business result change, no change has to be done to business result merging
            return HttpPostResult(result, routeLocationValue.ToString());
        }

        protected IHttpActionResult HttpPostResult<T>(BusinessResult<T> br, string routeLocationValue)
        {
            Requires.NotNull(br, nameof(br));

            if (!br.IsSuccess)
            {
                /*
                 * Should Return BadRequest, 
                 * but as the internal call is an Interception of the method into two call the BusinessException is lost.
                 * As we can't have an async method as the Web API controller does not support them.
                 * So BadRequest<T> is the result
                 */
                return BadRequest(br);
            }

            // Location is the request URI plus the id; for example, /api/orders with 42 gives
            // /api/orders/42.
            Uri location = Request.RequestUri;

            if (!string.IsNullOrEmpty(routeLocationValue))
            {
                location = new Uri($"{location.AbsoluteUri}/{routeLocationValue}");
            }

            // With warnings the answer is 202, and the Location built above is not sent.
            if (!br.AllWarnings().IsEmpty())
            {
                return WithWarnings(br);
            }

            // Unlike the other verbs, a null value still gives 201 rather than 204.
            return Created(location, br.Value);
        }

        #endregion

        #region Warnings

        private IHttpActionResult WithWarnings(BusinessResult br)
        {
            HttpResponseMessage httpResponseMsg = BuildResponseWithWarnings(br);
            return ResponseMessage(httpResponseMsg);
        }

        private IHttpActionResult WithWarnings<T>(BusinessResult<T> br)
        {
            HttpResponseMessage httpResponseMsg = BuildResponseWithWarnings(br);

            // Serialized with the settings of the global JSON formatter. StringContent without a
            // media type is sent as text/plain, not application/json.
            string jsonValues = JsonConvert.SerializeObject(br.Value, System.Web.Http.GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings);
            httpResponseMsg.Content = new StringContent(jsonValues);

            return ResponseMessage(httpResponseMsg);
        }

        private static HttpResponseMessage BuildResponseWithWarnings(BusinessResult br)
        {
            StringBuilder warningMessages = new StringBuilder();

            foreach (var warning in br.AllWarnings())
            {
                warningMessages.AppendLine(warning.Message);
            }

            // Each warning ends in a line break, so warnings A and B give A<br>B<br> before
            // escaping.
            string warningMessagesString = warningMessages.ToString().Replace("\r\n", "<br>");

            var httpResponseMsg = new HttpResponseMessage(HttpStatusCode.Accepted);

            // Messages are URI-escaped so line breaks and non-ASCII characters become header text;
            // clients must unescape them.
            httpResponseMsg.Headers.Add("BusinessWarnings", ConvertInUriFormat(warningMessagesString));
            httpResponseMsg.Headers.Add("Access-Control-Allow-Headers", "BusinessWarnings");
            // Expose-Headers lets cross-origin browser scripts read the BusinessWarnings header.
            httpResponseMsg.Headers.Add("Access-Control-Expose-Headers", "BusinessWarnings");

            return httpResponseMsg;
        }
        private static string ConvertInUriFormat(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return string.Empty;
            }

            string formatedMsg;

            try
            {
                // On UriFormatException, for example with very long text, a fixed message replaces
                // all warnings.
                formatedMsg = Uri.EscapeUriString(message);
            }
            catch (UriFormatException)
            {
                formatedMsg = Uri.EscapeUriString("Technical : Failed to convert warnings");
            }

            return formatedMsg;
        }

        #endregion

        #region HttpError

        #region BadRequest

        protected IHttpActionResult BadRequest(BusinessResult br)
        {
            Requires.NotNull(br, nameof(br));

            var result = new BusinessResult<object>();
            result.Merge(br); //Not the most performant way to do it BUT usefull if Business result change, no change has to be done to business result merging

            return BadRequest(result);
        }

        protected IHttpActionResult BadRequest<T>(BusinessResult<T> br)
        {
            Requires.NotNull(br, nameof(br));

            // Clients opt in with Expect-BadRequest: business-result-json to receive the whole
            // BusinessResult; name and value are matched case-insensitively.
            bool expectBadRequestJson = Request.Headers.Any(kvp => kvp.Key.Equals("Expect-BadRequest", StringComparison.OrdinalIgnoreCase) && kvp.Value.Any(value => value.Equals("business-result-json", StringComparison.OrdinalIgnoreCase)));

            IHttpActionResult actionResult;

            if (expectBadRequestJson)
            {
                // envoyer une reponse compliquée
                var response = new HttpResponseMessage(HttpStatusCode.BadRequest);
                // Uses default Json.NET settings, not the formatter settings.
                response.Content = new StringContent(JsonConvert.SerializeObject(br));

                actionResult = ResponseMessage(response);
            }
            else if (br.IsSuccess == false)
            {
                StringBuilder violationMessages = new StringBuilder();

                foreach (var violation in br.AllViolations())
                {
                    violationMessages.AppendLine(violation.Message);
                }

                // The trace holds the violations plus the full request text, while the client
                // receives only the violations.
                string content = violationMessages + _errorSeparator + Request;
                Trace(HttpStatusCode.BadRequest, content);

                actionResult = base.BadRequest(violationMessages.ToString());
            }
            else
            {
                Trace(HttpStatusCode.BadRequest, Request.ToString());
                // A successful result that reaches here gives a 400 with no message.
                actionResult = base.BadRequest();
            }

            return actionResult;
        }

        #endregion

        #region NoContent
        protected IHttpActionResult NoContent()
        {
            Trace(HttpStatusCode.NoContent, Request.ToString());
            return StatusCode(HttpStatusCode.NoContent);
        }
        #endregion

        #region NotFound
        /// <summary>
        /// A failed result gives 400 rather than 404.
        /// </summary>
        protected IHttpActionResult NotFound(BusinessResult br)
        {
            Requires.NotNull(br, nameof(br));

            if (!br.IsSuccess)
            {
                return BadRequest(br);
            }

            Trace(HttpStatusCode.NotFound, Request.ToString());
            return NotFound();
        }
        #endregion

        #endregion

        #region Trace

        /// <summary>
        /// Every status, errors included, is traced at Info level.
        /// </summary>
        private static void Trace(HttpStatusCode code, string message)
        {
            Lanlavik.Diagnostics.Trace.Write($"{code} : {message}", Lanlavik.Diagnostics.TraceLevel.Info);
        }
        #endregion

        #endregion
    }
}
