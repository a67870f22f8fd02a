/*
 * Base holding the wrapped inner encoder and the service provider that receives sizes, both set by
 * MessageEncoderFactory.
 */
using System.ServiceModel.Channels;

namespace Lanlavik.ServiceModel.Compression
{
    internal abstract class MessageEncoderBase : MessageEncoder
    {
        internal MessageEncoder _innerEncoder = null;
        internal ServiceProvider _serviceProvider = null;

        protected MessageEncoderBase()
        {
        }
    }
}
