/*
 * Message contract base that carries a business result as a message header.
 */
using System.ServiceModel;
using Lanlavik.Data;

namespace Lanlavik.ServiceModel.Streaming
{
    [MessageContract]
    public class ResponseBase
    {
        [MessageHeader]
        public BusinessResult Br { get; set; }
    }
}
