/*
 * Message encoder that gzip-compresses what an inner encoder writes and decompresses before the
 * inner encoder reads, under the application/x-gzip content type. Buffered calls work through
 * pooled buffers and keep any leading offset bytes uncompressed. Streamed calls on the server,
 * when the service provider has calling events or the limiter is on, spool through a temporary
 * file deleted on close so sizes can be measured. The compressed size of the last message written
 * is held in _sizeRequest and, on each read, reported with the incoming size to the service
 * provider and to MessageUtils.WaitForLimiter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.ServiceModel.Channels;
using Lanlavik.IO;
using Lanlavik.ServiceModel.Dispatcher;

namespace Lanlavik.ServiceModel.Compression
{
    internal class GZipMessageEncoder : MessageEncoderBase
    {
        /// <summary>
        /// Compressed size of the last message this instance wrote; each read reports it, whatever
        /// message it belonged to.
        /// </summary>
        long _sizeRequest = 0;

        #region Constant

        private const string _gZipContentType = "application/x-gzip";

        #endregion

        #region Property

        public override string ContentType
        {
            get { return _gZipContentType; }
        }

        public override string MediaType
        {
            get { return _gZipContentType; }
        }

        public override System.ServiceModel.Channels.MessageVersion MessageVersion
        {
            get { return this._innerEncoder.MessageVersion; }
        }

        #endregion

        #region Public Methods

        public override bool IsContentTypeSupported(string contentType)
        {
            // Accepts the inner encoder's content types as well as the gzip type checked by the
            // base class.
            return _innerEncoder.IsContentTypeSupported(contentType) || base.IsContentTypeSupported(contentType);
        }

        public override void WriteMessage(Message message, Stream stream)
        {
            // && binds tighter than ||: server side and either a provider with calling events or
            // the limiter enabled.
            if (Runtime.ServiceParametersBase.Parameters.Side == Configuration.Side.Server && (_serviceProvider != null && _serviceProvider._existCallingEvents || ServiceProvider.EnableLimiter))
            {
                string tempFile = FileUtils.GetUniqueFileName(Path.GetTempPath(), Guid.NewGuid());
                using (FileStream fs = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Delete, 8192, FileOptions.DeleteOnClose))
                {
                    // leaveOpen keeps the file open; disposing the gzip stream here writes its
                    // trailer, so the length read below is the full compressed size.
                    using (GZipStream zipStream = new GZipStream(fs, CompressionMode.Compress, true))
                    {
                        _innerEncoder.WriteMessage(message, zipStream);
                    }
                    fs.Flush();

                    _sizeRequest = fs.Length;

                    // Rewinds so the whole compressed file is copied to the transport stream.
                    fs.Position = 0;
                    Lanlavik.IO.StreamHelper.CopyStream(fs, stream);
                }
            }
            else
            {
                using (GZipStream zipStream = new GZipStream(stream, CompressionMode.Compress, true))
                {
                    _innerEncoder.WriteMessage(message, zipStream);
                }
            }

            stream.Flush();
        }

        public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
        {
            if (Runtime.ServiceParametersBase.Parameters.Side == Configuration.Side.Server && (_serviceProvider != null && _serviceProvider._existCallingEvents || ServiceProvider.EnableLimiter))
            {
                string tempFile = FileUtils.GetUniqueFileName(Path.GetTempPath(), Guid.NewGuid());
                FileStream fs = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Delete, 8192, FileOptions.DeleteOnClose);

                Lanlavik.IO.StreamHelper.CopyStream(stream, fs);

                // The file starts empty, so the position after the copy equals the compressed
                // bytes received.
                long sizeResponse = fs.Position;

                fs.Position = 0;

                // Decompresses from the spooled file; the gzip stream owns it and closing it
                // deletes the file.
                GZipStream zipStream = new GZipStream(fs, CompressionMode.Decompress, false);
                Message message = _innerEncoder.ReadMessage(zipStream, maxSizeOfHeaders);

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
                GZipStream gZipStream = new GZipStream(stream, CompressionMode.Decompress, false);
                return _innerEncoder.ReadMessage(gZipStream, maxSizeOfHeaders);
            }
        }

        public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
        {
            ArraySegment<byte> decompressedBuffer = DecompressBuffer(buffer, bufferManager);
            Message message = this._innerEncoder.ReadMessage(decompressedBuffer, bufferManager);
            // Marks this encoder on the message so later processing uses the compressing encoder,
            // not the inner one.
            message.Properties.Encoder = this;

            if (_serviceProvider != null)
            {
                _serviceProvider._sizeRequest = _sizeRequest;
                // Incoming size is the compressed byte count, before decompression.
                _serviceProvider._sizeResponse = buffer.Count;
            }

            if (ServiceProvider.EnableLimiter && Runtime.ServiceParametersBase.Parameters.Side == Configuration.Side.Server)
            {
                MessageUtils.WaitForLimiter(_sizeRequest, buffer.Count);
            }

            return message;
        }

        public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
        {
            ArraySegment<byte> innerMessageBuffer = this._innerEncoder.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            // CompressBuffer also stores the compressed size, offset included, in _sizeRequest.
            ArraySegment<byte> compressedBuffer = CompressBuffer(innerMessageBuffer, bufferManager, messageOffset, out _sizeRequest);
            return compressedBuffer;
        }

        #endregion

        #region Static

        /// <summary>
        /// Copies the first messageOffset bytes uncompressed, then gzips the payload after them;
        /// with offset 4 and a payload compressing to 60 bytes, 64 bytes are produced, sizeRequest
        /// is 64 and the segment covers offset 4, count 60. The inner buffer is returned to the
        /// pool, so callers must not touch it afterwards.
        /// </summary>
        static ArraySegment<byte> CompressBuffer(ArraySegment<byte> buffer, BufferManager bufferManager, int messageOffset, out long sizeRequest)
        {
            MemoryStream memoryStream = new MemoryStream();

            memoryStream.Write(buffer.Array, 0, messageOffset);

            using (GZipStream gzipStream = new GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress, true))
            {
                gzipStream.Write(buffer.Array, messageOffset, buffer.Count);
            }

            byte[] compressedBytes = memoryStream.ToArray();
            sizeRequest = compressedBytes.Length;

            // TakeBuffer may hand back a larger array; only the copied length is used.
            byte[] bufferedBytes = bufferManager.TakeBuffer(compressedBytes.Length);
            Array.Copy(compressedBytes, bufferedBytes, compressedBytes.Length);
            bufferManager.ReturnBuffer(buffer.Array);

            //Recuperation d'une arrayByteSegment avec la bonne taille
            ArraySegment<byte> byteArray = new ArraySegment<byte>(bufferedBytes, messageOffset, compressedBytes.Length - messageOffset);
            return byteArray;
        }

        /// <summary>
        /// Decompresses in 1 KB blocks through a pooled scratch buffer, then builds a pooled result
        /// that repeats the input's leading Offset bytes and places the decompressed data after
        /// them.
        /// </summary>
        static ArraySegment<byte> DecompressBuffer(ArraySegment<byte> buffer, BufferManager bufferManager)
        {
            MemoryStream memoryStream = new MemoryStream(buffer.Array, buffer.Offset, buffer.Count - buffer.Offset);
            MemoryStream decompressedStream = new MemoryStream();
            int totalRead = 0;
            int blockSize = 1024;
            byte[] tempBuffer = bufferManager.TakeBuffer(blockSize);
            using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
            {
                while (true)
                {
                    int bytesRead = gzipStream.Read(tempBuffer, 0, blockSize);
                    if (bytesRead == 0)
                        break;
                    decompressedStream.Write(tempBuffer, 0, bytesRead);
                    totalRead += bytesRead;
                }
            }
            bufferManager.ReturnBuffer(tempBuffer);

            byte[] decompressedBytes = decompressedStream.ToArray();
            // With offset 4 and 500 decompressed bytes, the result holds at least 504 bytes and
            // the segment is (4, 500).
            byte[] bufferManagerBuffer = bufferManager.TakeBuffer(decompressedBytes.Length + buffer.Offset);
            Array.Copy(buffer.Array, 0, bufferManagerBuffer, 0, buffer.Offset);
            Array.Copy(decompressedBytes, 0, bufferManagerBuffer, buffer.Offset, decompressedBytes.Length);

            ArraySegment<byte> byteArray = new ArraySegment<byte>(bufferManagerBuffer,
                    buffer.Offset, decompressedBytes.Length);
            // The compressed input buffer goes back to the pool once its bytes are copied.
            bufferManager.ReturnBuffer(buffer.Array);
            return byteArray;
        }

        #endregion
    }
}
