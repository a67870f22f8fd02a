/*
 * Adapts Base64Encoder to IEncoding: Encode turns its byte output into an ASCII string, and Decode
 * passes the text part straight to it.
 */
using System.Text;
using Limilabs.Infrastructure;

namespace Limilabs.Encoding2
{
    internal class Base64Encoding : IEncoding
    {
        public string Encode(byte[] data)
        {
            byte[] bytes = Base64Encoder.Encode(data, true);
            return CommonEncodings.ASCII.GetString(bytes);
        }

        public byte[] Decode(StringPart text)
        {
            return Base64Encoder.Decode(text);
        }
    }
}
