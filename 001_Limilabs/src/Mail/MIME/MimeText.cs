/*
 * A text MIME part whose Text is the payload decoded with the Content-Type charset, falling back
 * to a default encoding when the charset is absent or unknown. Setting Text stores UTF-8 and
 * updates the charset, and Save writes the text in the part's encoding.
 */
using System;
using System.IO;
using System.Text;
using Limilabs.Infrastructure;
using Limilabs.Mail.Headers;

namespace Limilabs.Mail.MIME
{
    [Serializable]
    public class MimeText : MimeData
    {
        public string Text
        {
            get
            {
                string text = Encoding.GetString(Data);
                return ByteOrderMark.RemoveByteOrderMark(text);
            }
            set
            {
                Argument.IsNotNull(value, "Text");
                // Switching the encoding first re-encodes the old text; the new text's UTF-8 bytes
                // then replace it.
                Encoding = System.Text.Encoding.UTF8;
                Data = Encoding.GetBytes(value);
            }
        }

        public Encoding Encoding
        {
            get
            {
                return GetEncodingFromCharset(ContentTypeHeader["charset"],
                    CommonEncodings.Default);
            }
            set
            {
                // Text is read with the old charset before the new charset is stored, so the bytes
                // and the header stay in step; for example, going from ISO-8859-1 to UTF-8 turns
                // "é" from one byte into two.
                Data = value.GetBytes(Text);
                ContentTypeHeader["charset"] = value.WebName;
            }
        }

        internal MimeText(Headers.HeaderCollection headers)
            : base(headers)
        {
        }

        public override void Save(string fileName)
        {
            using (FileStream fs = File.Create(fileName))
                Save(fs);
        }

        public override void Save(Stream stream)
        {
            Argument.IsNotNull(stream, "stream");
            // The writer is flushed but not disposed, so the caller's stream stays open. Depending
            // on the encoding it may write a preamble first.
            StreamWriter sw = new StreamWriter(stream, Encoding);
            sw.Write(Text);
            sw.Flush();
        }

        protected override void ChooseContentType(string fileName)
        {
            ContentType = ContentType.TextPlain;
        }

        static Encoding GetEncodingFromCharset(string charset, Encoding fallBack)
        {
            if (charset == null)
                return fallBack;

            try
            {
                // Whitespace around the charset name is trimmed. An unsupported name throws and is
                // replaced by the fallback.
                return Encoding.GetEncoding(charset.Trim());
            }
            catch
            {
                return fallBack;
            }
        }
    }
}
