/*
 * Keeps the Content-Transfer-Encoding header as a MimeEncoding, which is parsed from the header
 * text and rendered as the encoding name.
 */
using System;
using Limilabs.Mail.Headers;
namespace Limilabs.Mail.Headers.Listeners
{
    [Serializable]
    internal class ContentTransferEncodingHeader : HeaderWithOptions
    {
        MimeEncoding _value;

        public MimeEncoding Value
        {
            get { return _value; }
            set
            {
                _value = value;
                IsDirty = true;
            }
        }

        public override Boolean IsEmpty
        {
            get
            {
                return _value == null;
            }
        }

        protected override void ParseMainValue(String value)
        {
            if (value == null)
            {
                _value = null;
                return;
            }

            // Builds a fresh MimeEncoding from the text rather than picking one of the static
            // instances such as MimeEncoding.Base64.
            _value = new MimeEncoding(value);
        }

        protected override String RenderMainValue()
        {
            return _value.Name;
        }

        public ContentTransferEncodingHeader()
            : base("Content-Transfer-Encoding")
        {
            // Because this goes through the setter, a new header starts empty but already marked
            // dirty.
            Value = null;
        }
    }
}
