/*
 * Binding element that puts a compressing encoder around a binding's own message encoder. It holds
 * the inner encoding element and hands it MessageVersion, reader quotas and policy export. It
 * builds an encoder factory for GZip or for the pass-through encoder. It registers itself in the
 * binding parameters on each build, which is how the lower channels pick up this encoding instead
 * of the inner one.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;

namespace Lanlavik.ServiceModel.Compression
{
    /// <summary>
    /// Wraps a binding's message encoder: with GZip compression the messages are gzipped
    /// (GZipMessageEncoder), otherwise they go through the inner encoder unchanged
    /// (NoCompressMessageEncoder, which still measures them). There is no Deflate encoder: Deflate
    /// is sent uncompressed.
    /// </summary>
    internal sealed class CompressMessageEncodingBindingElement : MessageEncodingBindingElement, IPolicyExportExtension
    {
        /// <summary>
        /// Owned by this element: Clone clones it as well, so copies do not share its mutable
        /// settings.
        /// </summary>
        private readonly MessageEncodingBindingElement _innerBindingElement;
        private readonly CompressionType _compressionType;
        /// <summary>
        /// Passed unchanged to each encoder factory, and shared, not cloned, by Clone.
        /// </summary>
        private readonly ServiceProvider _serviceProvider;

        public CompressMessageEncodingBindingElement(MessageEncodingBindingElement innerBindingElement, CompressionType compressionType, ServiceProvider serviceProvider)
        {
            _innerBindingElement = innerBindingElement ?? throw new ArgumentNullException(nameof(innerBindingElement));
            _compressionType = compressionType;
            _serviceProvider = serviceProvider;
        }

        public override MessageVersion MessageVersion
        {
            get { return _innerBindingElement.MessageVersion; }
            // Setting the version changes the inner element itself, so the encoders built from it
            // use the same version.
            set { _innerBindingElement.MessageVersion = value; }
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            MessageEncoderFactory innerFactory = _innerBindingElement.CreateMessageEncoderFactory();
            // Only GZip selects the compressing encoder; every other CompressionType, Deflate
            // included, gets the encoder that passes messages through.
            if (_compressionType == CompressionType.GZip)
            {
                return new MessageEncoderFactory<GZipMessageEncoder>(innerFactory, _serviceProvider);
            }

            return new MessageEncoderFactory<NoCompressMessageEncoder>(innerFactory, _serviceProvider);
        }

        public override BindingElement Clone()
        {
            // The compression type and service provider carry over, so a cloned binding encodes
            // the same way.
            return new CompressMessageEncodingBindingElement((MessageEncodingBindingElement)_innerBindingElement.Clone(), _compressionType, _serviceProvider);
        }

        public override T GetProperty<T>(BindingContext context)
        {
            if (typeof(T) == typeof(XmlDictionaryReaderQuotas))
            {
                // Reader quotas come from the inner element, so the size limits set on it still
                // hold through this wrapper.
                return _innerBindingElement.GetProperty<T>(context);
            }

            return base.GetProperty<T>(context);
        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // The transport below looks for a message encoding element in the binding parameters;
            // without this it would not use this encoder.
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelFactory<TChannel>();
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            context.BindingParameters.Add(this);
            return context.BuildInnerChannelListener<TChannel>();
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            context.BindingParameters.Add(this);
            // The element is added here as well, so the check sees the same parameters as the real
            // build.
            return context.CanBuildInnerChannelListener<TChannel>();
        }

        /// <summary>
        /// Policy export goes to the inner element, so published metadata describes the inner
        /// encoding; an inner element without the extension exports nothing.
        /// </summary>
        void IPolicyExportExtension.ExportPolicy(MetadataExporter exporter, PolicyConversionContext context)
        {
            (_innerBindingElement as IPolicyExportExtension)?.ExportPolicy(exporter, context);
        }
    }
}
