/*
 * Pass-through encoder that keeps the inner encoder's content and content type but records message
 * sizes as the gzip encoder does. Buffered writes store the outgoing byte count; reads pass it,
 * with the incoming count, to the service provider and, on the server with the limiter on, to
 * MessageUtils.WaitForLimiter. Streamed server calls spool through a temporary file deleted on
 * close when the provider has calling events or the limiter is on, so both sizes are known.
 */
using System;
using System.IO;
using Lanlavik.IO;
using Lanlavik.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;

namespace Lanlavik.ServiceModel.Compression
{
    internal class NoCompressMessageEncoder : MessageEncoderBase
    {
        /// <summary>
        /// Size of the last message written by this instance; each later read reports it.
        /// </summary>
        long _sizeRequest = 0;
        public override bool IsContentTypeSupported(string contentType)
        {
            return _innerEncoder.IsContentTypeSupported(contentType);
        }

        public override string ContentType
        {
            get { return _innerEncoder.ContentType; }
        }

        public override string MediaType
        {
            get { return _innerEncoder.MediaType; }
        }

        public override System.ServiceModel.Channels.MessageVersion MessageVersion
        {
            get { return this._innerEncoder.MessageVersion; }
        }

        public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
        {
            Message message = this._innerEncoder.ReadMessage(buffer, bufferManager, contentType);
            // Marks this encoder on the message so later processing keeps using the wrapper.
            message.Properties.Encoder = this;

            if (_serviceProvider != null)
            {
                _serviceProvider._sizeRequest = _sizeRequest;
                _serviceProvider._sizeResponse = buffer.Count;
            }

            // The limiter runs only on the server side.
            if (ServiceProvider.EnableLimiter && Runtime.ServiceParametersBase.Parameters.Side == Configuration.Side.Server)
            {
                MessageUtils.WaitForLimiter(_sizeRequest, buffer.Count);
            }

            return message;
        }

        public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
        {
            ArraySegment<byte> innerMessageBuffer = this._innerEncoder.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            // Uncompressed byte count, since nothing is compressed here.
            _sizeRequest = innerMessageBuffer.Count;
            return innerMessageBuffer;
        }

        public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
        {
            // Server side and either a provider with calling events or the limiter enabled.
            if (Runtime.ServiceParametersBase.Parameters.Side == Configuration.Side.Server && (_serviceProvider != null && _serviceProvider._existCallingEvents || ServiceProvider.EnableLimiter))
            {
                string tempFile = FileUtils.GetUniqueFileName(Path.GetTempPath(), Guid.NewGuid());
                FileStream fs = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Delete, 8192, FileOptions.DeleteOnClose);

                Lanlavik.IO.StreamHelper.CopyStream(stream, fs);

                // The file starts empty, so the position after the copy equals the bytes received.
                long sizeResponse = fs.Position;

                fs.Position = 0;

                // The inner encoder reads from the rewound file instead of the transport stream.
                Message message = _innerEncoder.ReadMessage(fs, maxSizeOfHeaders, contentType);

                if (ServiceProvider.EnableLimiter)
                {
                    MessageUtils.WaitForLimiter(_sizeRequest, sizeResponse);
                }
                if (_serviceProvider != null)
                {
                    _serviceProvider._sizeRequest = _sizeRequest;
                    _serviceProvider._sizeResponse = sizeResponse;
                }

                return message;
            }
            else
            {
                return _innerEncoder.ReadMessage(stream, maxSizeOfHeaders, contentType);
            }
        }

        public override void WriteMessage(Message message, Stream stream)
        {
            if (Runtime.ServiceParametersBase.Parameters.Side == Configuration.Side.Server && (_serviceProvider != null && _serviceProvider._existCallingEvents || ServiceProvider.EnableLimiter))
            {
                string tempFile = FileUtils.GetUniqueFileName(Path.GetTempPath(), Guid.NewGuid());
                using (FileStream fs = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Delete, 8192, FileOptions.DeleteOnClose))
                {
                    _innerEncoder.WriteMessage(message, fs);
                    fs.Flush();

                    // Length after the flush is the full size written by the inner encoder.
                    _sizeRequest = fs.Length;

                    fs.Position = 0;
                    Lanlavik.IO.StreamHelper.CopyStream(fs, stream);
                }
            }
            else
            {
                // Outside the measuring case the inner encoder writes straight to the transport
                // stream.
                _innerEncoder.WriteMessage(message, stream);
            }
            stream.Flush();
        }
    }
}
