/*
 * Exposes a forward-only, read-only slice of another stream. The constructor moves the base stream
 * past offset bytes, then Read passes calls through to it while counting, so the slice begins
 * wherever the base stream stood when it was built. Reading the base stream elsewhere shifts the
 * slice as well.
 */
using System;
using System.IO;

namespace Lanlavik.IO
{
    /// <summary>
    /// A read-only window of length bytes of a stream, starting offset bytes after its current position.
    /// </summary>
    public class SubStream : Stream
    {
        private readonly Stream _baseStream;
        private readonly long _length;
        private readonly bool _closeBaseStream;
        /// <summary>
        /// Counts the bytes handed out so far, from 0 up to _length; it is the only position this
        /// stream has.
        /// </summary>
        private long _position;

        public SubStream(Stream baseStream, long offset, long length, bool closeBaseStream)
        {
            Requires.NotNull(baseStream, nameof(baseStream));
            _baseStream = baseStream;
            _length = length;
            _closeBaseStream = closeBaseStream;
            if (offset > 0)
            {
                if (baseStream.CanSeek)
                {
                    baseStream.Seek(offset, SeekOrigin.Current);
                }
                else
                {
                    // A stream that cannot seek is skipped by reading offset bytes into a
                    // throwaway buffer; fewer are skipped if it ends first.
                    byte[] skip = new byte[offset];
                    StreamHelper.CopyTo(baseStream, skip, 0, offset);
                }
            }
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => _length;

        public override long Position
        {
            get { return _position; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Caps the read at what is left of the slice: with length 10, position 8 and count
            // 4096, at most 2 bytes are asked of the base stream.
            int toRead = (int)System.Math.Min(count, _length - _position);
            if (toRead <= 0)
            {
                return 0;
            }

            int read = _baseStream.Read(buffer, offset, toRead);
            _position += read;
            return read;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            // The base stream is disposed only when the caller handed it over with
            // closeBaseStream.
            if (disposing && _closeBaseStream)
            {
                _baseStream.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
