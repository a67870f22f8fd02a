/*
 * Creates HttpWebRequest objects for JSON Web API calls, with one subclass per HTTP verb supplying
 * the method name. The base BuildRequest sets the headers, then serializes any content and writes
 * it as the body, and ExpectedCode tells the caller which status means success: 201 for POST, 200
 * for the others.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Lanlavik.Net.HttpRequest
{
    /// <summary>
    /// Builds the HTTP request of a Web API call: method, headers, and the content sent as a JSON body.
    /// </summary>
    public abstract class HttpBaseRequestBuilder
    {
        protected abstract string Method { get; }

        public virtual HttpWebRequest BuildRequest(string url, Dictionary<string, string> headers, object content)
        {
            Requires.NotNullOrEmpty(url, nameof(url));
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = Method;
            request.Accept = "application/json";
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    // Headers go in before the body is written, because HttpWebRequest no longer
                    // accepts header changes once its request stream is opened.
                    request.Headers[header.Key] = header.Value;
                }
            }

            // With null content no content type, length or body is set.
            if (content != null)
            {
                // ContentLength is the UTF-8 byte count, not the character count: a single "é" in
                // the JSON counts as two bytes.
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(content));
                request.ContentType = "application/json; charset=utf-8";
                request.ContentLength = body.Length;
                // Disposing the request stream completes the body; the request is returned ready
                // for GetResponse.
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }

            return request;
        }

        /// <summary>
        /// The status code of a successful answer.
        /// </summary>
        public virtual HttpStatusCode ExpectedCode()
        {
            return HttpStatusCode.OK;
        }
    }

    public class HttpGetRequestBuilder : HttpBaseRequestBuilder
    {
        protected override string Method => "GET";

        /// <summary>
        /// A GET request carries no body: the content is left out.
        /// </summary>
        public override HttpWebRequest BuildRequest(string url, Dictionary<string, string> headers, object content)
        {
            // Whatever content the caller passes is dropped, so no content type or length is set
            // either.
            return base.BuildRequest(url, headers, null);
        }
    }

    public class HttpPostRequestBuilder : HttpBaseRequestBuilder
    {
        protected override string Method => "POST";

        public override HttpStatusCode ExpectedCode()
        {
            return HttpStatusCode.Created;
        }
    }

    public class HttpPutRequestBuilder : HttpBaseRequestBuilder
    {
        protected override string Method => "PUT";
    }

    public class HttpDeleteRequestBuilder : HttpBaseRequestBuilder
    {
        protected override string Method => "DELETE";
    }
}
