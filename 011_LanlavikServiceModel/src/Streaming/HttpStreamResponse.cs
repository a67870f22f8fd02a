/*
 * Pairs a stream response with response headers. The stream can be replaced later, but the header
 * dictionary reference is fixed at construction while its contents stay mutable.
 */
using System.Collections.Generic;

namespace Lanlavik.ServiceModel.Streaming
{
    public class HttpStreamResponse
    {
        public HttpStreamResponse(StreamResponse stream, Dictionary<string, string> responseHeaders)
        {
            StreamResponse = stream;
            ResponseHeaders = responseHeaders;
        }

        public StreamResponse StreamResponse { get; set; }

        public Dictionary<string, string> ResponseHeaders { get; }
    }
}
