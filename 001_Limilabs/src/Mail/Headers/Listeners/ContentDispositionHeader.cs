/*
 * Keeps the Content-Disposition header. The main value is parsed into and rendered from a
 * MimeDisposition, and the filename option is read and written through the HeaderWithOptions
 * indexer. A null main value clears the field, so IsEmpty becomes true.
 */
using System;
using Limilabs.Mail.Headers;
using System.Text;

namespace Limilabs.Mail.Headers.Listeners
{
    [Serializable]
    internal class ContentDispositionHeader : HeaderWithOptions, IContentDisposition
    {
        MimeDisposition _value;

        public override bool IsEmpty
        {
            get { return Value == null; }
        }

        public MimeDisposition Value
        {
            get { return _value; }
            set {
                _value = value;
                IsDirty = true;
            }
        }

        public string FileName
        {
            get
            {
                // The stored option may be encoded, so it is decoded on read. The setter encodes
                // it with UTF-8 before storing it and then marks the header dirty.
                var fileName = this["filename"];
                return HeaderDecoder.Decode(fileName);
            }
            set
            {
                this["filename"] = HeaderEncoder.Encode(value, System.Text.Encoding.UTF8);
                IsDirty = true;
            }
        }

        protected override void ParseMainValue(string value)
        {
            if (value == null)
            {
                _value = null;
                return;
            }

            _value = new MimeDisposition(value);
        }

        protected override string RenderMainValue()
        {
            return _value.ToString();
        }

        public ContentDispositionHeader()
            : base("content-disposition")
        {            
        }
    }
}
