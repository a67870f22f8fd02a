/*
 * A UTF-16 string value stored like a blob: a 32-bit byte length, the text, then padding to 4
 * bytes. GetText ignores its encoding argument because the text is already decoded.
 */
using System.Text;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values
{
    internal class UnicodeMapiValue : MapiValue, ITextMapiValue
    {
        public string Text { get; private set; }

        public override void Read(BinaryReader reader)
        {
            // The length counts bytes, not characters. For example, 6 bytes are 3 characters,
            // followed by 2 padding bytes.
            var length = (int)reader.ReadUInt32();
            Text = BinaryMapiValue.RemoveZeros(Encoding.Unicode.GetString(reader.ReadBytes(length)));
            BinaryMapiValue.PadLengthTo4(reader, length);
        }

        public override string ToString()
        {
            return Text;
        }

        public string GetText(Encoding encoding)
        {
            return Text;
        }
    }
}
