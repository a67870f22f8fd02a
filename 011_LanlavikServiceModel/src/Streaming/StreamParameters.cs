/*
 * Message contract whose single body member is the input stream, which defaults to Stream.Null
 * rather than null.
 */
using System.ServiceModel;
using Microsoft.Extensions.Logging;
using Lanlavik.Diagnostics;
using System.IO;


namespace Lanlavik.ServiceModel.Streaming
{
    [MessageContract]
    public class StreamParameters : ParametersBase
    {
        [MessageBodyMember]
        public Stream InStream = Stream.Null;
    }
}
