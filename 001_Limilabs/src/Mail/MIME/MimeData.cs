/*
 * A MIME part that carries a byte payload, kept as EncodedData alongside its
 * Content-Transfer-Encoding header so that rendering emits the body in that encoding. Parsing
 * decodes the raw body with the declared encoding, falling back to 7bit, and then runs the
 * ProcessData hook for subclasses. The file name comes from Content-Disposition or from the
 * Content-Type name, and data can be loaded from or saved to files and streams.
 */
using System;
using System.IO;
using System.Text;
using Limilabs.Encoding2;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;
using Limilabs.Mail.Headers.Listeners;

namespace Limilabs.Mail.MIME
{
    [Serializable]
    public class MimeData : MimeBase
    {
        readonly ContentTransferEncodingHeader _contentTransferEncodingListener;
        /// <summary>
        /// Starts empty so Data, Save and rendering work before any content is set.
        /// </summary>
        EncodedData _data = new EncodedData(new byte[0]);
        readonly SafeFileName _safeFileName = new SafeFileName();

        public byte[] Data
        {
            get { return _data.Data; }
            set
            {
                // Setting Data also sets the transfer-encoding header to the encoding that
                // EncodedData chose for the bytes, so the header matches the rendered body.
                Argument.IsNotNull(value, "Data");
                _data = new EncodedData(value);
                _contentTransferEncodingListener.Value = _data.MimeEncoding;
            }
        }

        public string FileName
        {
            // The disposition filename wins and the Content-Type name parameter is the fallback;
            // setting writes both.
            get { return ContentDisposition.FileName ?? ContentTypeHeader.Name; }
            set
            {
                ContentDisposition.FileName = value;
                ContentTypeHeader.Name = value;
            }
        }

        public string SafeFileName
        {
            get { return _safeFileName.GetSafeFileName(FileName); }
        }

        public MimeEncoding ContentTransferEncoding
        {
            get { return _contentTransferEncodingListener.Value; }
            set
            {
                _contentTransferEncodingListener.Value = value;
                // Re-wraps the same bytes with the new encoding; with a null value the body is
                // rendered as 7bit.
                _data = new EncodedData(_data.Data, value ?? MimeEncoding.Bit7);
            }
        }

        internal MimeData(Headers.HeaderCollection headers)
            : base(headers)
        {
            _contentTransferEncodingListener = new ContentTransferEncodingHeader();
            Headers.AddListener(_contentTransferEncodingListener);
        }

        internal bool HasFileName()
        {
            return !string.IsNullOrEmpty(FileName);
        }

        internal override void RenderBody(StringBuilder writer)
        {
            writer.Append(_data.Encode());
        }

        internal override void ParseBody(StringPart body)
        {
            if (ContentTransferEncoding == null)
                _data = EncodedData.Parse(body, MimeEncoding.Bit7);
            else
                _data = EncodedData.Parse(body, ContentTransferEncoding);

            // Failures in the subclass hook are logged and swallowed so the part still parses, and
            // the decoded data stays set.
            try
            {
                ProcessData();
            }
            catch (Exception e)
            {
                Log.WriteLine(e.ToString());
            }
        }

        internal virtual void ProcessData()
        {
        }

        public void LoadFromFile(string fileName)
        {
            Data = File.ReadAllBytes(fileName);
            string name = Path.GetFileName(fileName);
            FileName = name;
            // Runs after FileName is set. Subclasses pick their own content type, and the base
            // uses application/octet-stream.
            ChooseContentType(name);
        }

        public virtual void Save(string fileName)
        {
            using (FileStream fs = File.Create(fileName))
                Save(fs);
        }

        public virtual void Save(Stream stream)
        {
            Argument.IsNotNull(stream, "stream");
            // Writes the decoded bytes, not the transfer-encoded form, and leaves the stream open.
            stream.Write(_data.Data, 0, _data.Data.Length);
        }

        public MemoryStream GetMemoryStream()
        {
            // The MemoryStream wraps the same array without copying, so writes through it show up
            // in Data.
            return new MemoryStream(_data.Data, 0, _data.Data.Length);
        }

        protected virtual void ChooseContentType(string fileName)
        {
            ContentType = ContentType.ApplicationOctetStream;
        }
    }
}
