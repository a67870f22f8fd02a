/*
 * Keeps the Content-Type header. Its main value goes through ContentType.Parse and
 * ContentType.ToString, and the name option is decoded on read and encoded with UTF-8 on write. A
 * null main value clears the field, so IsEmpty becomes true.
 */
using System;
using Limilabs.Mail.Headers;
using System.Text;

namespace Limilabs.Mail.Headers.Listeners
{
    [Serializable]
    internal class ContentTypeHeader : HeaderWithOptions, IContentTypeHeader
    {
        ContentType _value;

        public override bool IsEmpty
        {
            get {return _value == null;}
        }

        public ContentType Value
        {
            get { return this._value; }
            set
            {
                this._value = value;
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

            _value = ContentType.Parse(value);
        }

        protected override string RenderMainValue()
        {
            return _value.ToString();
        }

        public ContentTypeHeader()
            : base("Content-Type")
        {
        }

        public string Name
        {
            get
            {
                // Reads the raw "name" option and decodes it, so an encoded name comes back as
                // plain text. The setter marks the header dirty after storing the value.
                var name = this["name"];
                return HeaderDecoder.Decode(name);
            }
            set
            {
                this["name"] = HeaderEncoder.Encode(value, System.Text.Encoding.UTF8);
                IsDirty = true;
            }
        }
    }
}
