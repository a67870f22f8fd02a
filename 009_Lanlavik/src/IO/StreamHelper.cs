using System;
using System.IO;
using System.IO.Compression;

namespace Lanlavik.IO
{
    public static class StreamHelper
    {
        private const int DefaultBufferSize = 81920;

        /// <summary>
        /// Copies the rest of the source into the destination.
        /// </summary>
        public static void CopyStream(Stream source, Stream destination)
        {
            Requires.NotNull(source, nameof(source));
            Requires.NotNull(destination, nameof(destination));
            source.CopyTo(destination, DefaultBufferSize);
        }

        /// <summary>
        /// Copies the next count bytes of the source into the destination; fewer when the source ends.
        /// </summary>
        public static void CopyStream(Stream source, Stream destination, int count)
        {
            Requires.NotNull(source, nameof(source));
            Requires.NotNull(destination, nameof(destination));
            var buffer = new byte[DefaultBufferSize];
            int read;
            while (count > 0 && (read = source.Read(buffer, 0, System.Math.Min(count, buffer.Length))) > 0)
            {
                destination.Write(buffer, 0, read);
                count -= read;
            }
        }

        /// <summary>
        /// Reads count bytes of the stream into the buffer from offset; fewer when the stream ends.
        /// </summary>
        public static int CopyTo(Stream source, byte[] buffer, int offset, long count)
        {
            Requires.NotNull(source, nameof(source));
            Requires.NotNull(buffer, nameof(buffer));
            int total = 0;
            while (total < count)
            {
                int read = source.Read(buffer, offset + total, (int)System.Math.Min(count - total, int.MaxValue));
                if (read == 0)
                {
                    break;
                }

                total += read;
            }

            return total;
        }

        /// <summary>
        /// Writes the source GZip-compressed into the destination.
        /// </summary>
        public static void Compress(Stream source, Stream destination)
        {
            Requires.NotNull(source, nameof(source));
            using (var zip = new GZipStream(destination, CompressionMode.Compress, true))
            {
                source.CopyTo(zip);
            }
        }

        public static void Decompress(Stream source, Stream destination)
        {
            Requires.NotNull(destination, nameof(destination));
            using (var zip = new GZipStream(source, CompressionMode.Decompress, true))
            {
                zip.CopyTo(destination);
            }
        }

        /// <summary>
        /// Whether both arrays have the same bytes.
        /// </summary>
        public static bool CompareBytes(byte[] first, byte[] second)
        {
            return first != null && second != null && first.Length == second.Length && CompareBytes(first, 0, second, 0, first.Length);
        }

        /// <summary>
        /// Whether both arrays start with the same count bytes.
        /// </summary>
        public static bool CompareBytes(byte[] first, byte[] second, int count)
        {
            return CompareBytes(first, 0, second, 0, count);
        }

        public static bool CompareBytes(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            if (first == null || second == null || firstOffset + count > first.Length || secondOffset + count > second.Length)
            {
                return false;
            }

            for (int index = 0; index < count; index++)
            {
                if (first[firstOffset + index] != second[secondOffset + index])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
