using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Ionic.Zip;

namespace Lanlavik.IO
{
    /// <summary>
    /// How the files added to a file set are compressed.
    /// </summary>
    public enum FileSetCompressionLevel
    {
        /// <summary>Stored as they are.</summary>
        Copy = 0,

        /// <summary>Compressed for speed.</summary>
        Fastest = 1,

        /// <summary>Compressed for size.</summary>
        Best = 2,
    }

    /// <summary>
    /// Reads a file set: files by id, and the comment of the set.
    /// </summary>
    public interface IFileSetReader : IDisposable
    {
        string Comment { get; }

        bool ContainsFile(string id);

        /// <summary>
        /// Writes the content of the file into the destination stream.
        /// </summary>
        void GetFileStream(string id, Stream destination);
    }

    /// <summary>
    /// Builds a file set in memory; Save writes it to its stream.
    /// </summary>
    public interface IFileSetWriter : IFileSetReader
    {
        new string Comment { get; set; }

        FileSetCompressionLevel CompressionLevel { get; set; }

        IList<string> Files { get; }

        void AddFileStream(string id, Stream content);

        void DeleteFile(string id);

        void Save();

        /// <summary>
        /// Writes the set after the given self-extractor program.
        /// </summary>
        void SaveSfx(string stubPath);
    }

    /// <summary>
    /// A file set is not readable or writable.
    /// </summary>
    [Serializable]
    public class FileSetException : Exception
    {
        public FileSetException()
        {
        }

        public FileSetException(string message)
            : base(message)
        {
        }

        public FileSetException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FileSetException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// File sets are zip archives (DotNetZip): the files are its entries, the comment is the archive's comment.
    /// The stream given stays open.
    /// </summary>
    public static class FileSetHelper
    {
        /// <summary>
        /// Separates the "name=value" data kept in the comment of a file set.
        /// </summary>
        public const char SeparatorDataOnComment = ';';

        public static IFileSetReader CreateFileSetReader(Stream stream)
        {
            Requires.NotNull(stream, nameof(stream));
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                return new ZipFileSet(ZipFile.Read(stream), stream);
            }
            catch (Exception exception) when (exception is ZipException || exception is IOException)
            {
                throw new FileSetException("The stream is not a file set.", exception);
            }
        }

        /// <summary>
        /// A writer on the stream; an existing set in it is read first. The buffer size is ignored (0 for the
        /// default).
        /// </summary>
        public static IFileSetWriter CreateFileSetWriter(Stream stream, FileSetCompressionLevel compressionLevel, int bufferSize)
        {
            Requires.NotNull(stream, nameof(stream));
            ZipFile zip;
            try
            {
                if (stream.CanRead && stream.Length > 0)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    zip = ZipFile.Read(stream);
                }
                else
                {
                    zip = new ZipFile();
                }
            }
            catch (Exception exception) when (exception is ZipException || exception is IOException)
            {
                throw new FileSetException("The stream is not a file set.", exception);
            }

            return new ZipFileSet(zip, stream) { CompressionLevel = compressionLevel };
        }

        private sealed class ZipFileSet : IFileSetWriter
        {
            private readonly Stream _stream;
            private ZipFile _zip;

            internal ZipFileSet(ZipFile zip, Stream stream)
            {
                _zip = zip;
                _stream = stream;
                _zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
            }

            public string Comment
            {
                get { return string.IsNullOrEmpty(_zip.Comment) ? null : _zip.Comment; }
                set { _zip.Comment = value; }
            }

            public FileSetCompressionLevel CompressionLevel { get; set; }

            public IList<string> Files
            {
                get { return new List<string>(_zip.EntryFileNames); }
            }

            public bool ContainsFile(string id)
            {
                return _zip.ContainsEntry(id);
            }

            public void GetFileStream(string id, Stream destination)
            {
                ZipEntry entry = _zip[id];
                if (entry == null)
                {
                    throw new FileSetException("The file set holds no file " + id + ".");
                }

                entry.Extract(destination);
            }

            public void AddFileStream(string id, Stream content)
            {
                Requires.NotNullOrEmpty(id, nameof(id));
                Requires.NotNull(content, nameof(content));
                var copy = new MemoryStream();
                content.CopyTo(copy);
                ZipEntry entry = _zip.AddEntry(id, copy.ToArray());
                switch (CompressionLevel)
                {
                    case FileSetCompressionLevel.Copy:
                        entry.CompressionMethod = CompressionMethod.None;
                        break;
                    case FileSetCompressionLevel.Fastest:
                        entry.CompressionLevel = global::Ionic.Zlib.CompressionLevel.BestSpeed;
                        break;
                    default:
                        entry.CompressionLevel = global::Ionic.Zlib.CompressionLevel.BestCompression;
                        break;
                }
            }

            public void DeleteFile(string id)
            {
                if (_zip.ContainsEntry(id))
                {
                    _zip.RemoveEntry(id);
                }
            }

            public void Save()
            {
                Write(null);
            }

            public void SaveSfx(string stubPath)
            {
                Write(stubPath);
            }

            private void Write(string stubPath)
            {
                // The archive is built aside first: the entries read from the stream are still read from it.
                // The stub goes first, so that the archive's offsets count it.
                var content = new MemoryStream();
                if (!string.IsNullOrEmpty(stubPath))
                {
                    byte[] stub = File.ReadAllBytes(stubPath);
                    content.Write(stub, 0, stub.Length);
                }

                _zip.Save(content);
                _stream.Seek(0, SeekOrigin.Begin);
                _stream.SetLength(0);
                content.WriteTo(_stream);
                _stream.Flush();
                _zip.Dispose();
                content.Position = 0;
                _zip = ZipFile.Read(content);
            }

            public void Dispose()
            {
                _zip.Dispose();
            }
        }
    }
}
