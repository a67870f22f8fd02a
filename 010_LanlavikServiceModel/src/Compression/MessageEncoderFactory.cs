/*
 * Wraps an existing encoder factory: builds one TMessageEncoder at construction, hands it the
 * inner factory's encoder and the service provider, and returns that same instance from Encoder
 * for every caller.
 */
using System;
using System.ServiceModel.Channels;

namespace Lanlavik.ServiceModel.Compression
{
    internal class MessageEncoderFactory<TMessageEncoder> : MessageEncoderFactory where TMessageEncoder : MessageEncoderBase, new()
    {
        protected MessageEncoderBase _encoder = null;

        public MessageEncoderFactory(MessageEncoderFactory messageEncoderFactory, ServiceProvider serviceProvider)
        {
            // A null factory, or one without an encoder, throws ArgumentNullException naming
            // messageEncoderFactory.
            if (messageEncoderFactory == null || messageEncoderFactory.Encoder == null)
                throw new ArgumentNullException("messageEncoderFactory", "A valid message encoder factory must be passed to the MessageEncoderFactory");

            _encoder = new TMessageEncoder();
            _encoder._innerEncoder = messageEncoderFactory.Encoder;
            _encoder._serviceProvider = serviceProvider;
        }

        public override MessageEncoder Encoder
        {
            get { return _encoder; }
        }

        public override MessageVersion MessageVersion
        {
            // Taken from the wrapper, which forwards to the inner encoder in both encoders shown
            // here.
            get { return _encoder.MessageVersion; }
        }
    }
}
