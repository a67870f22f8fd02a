/*
 * A length-prefixed byte blob as stored in MAPI properties: a 32-bit length, the bytes, then
 * padding to a 4-byte boundary. The class also hosts PadLengthTo4 and RemoveZeros, which
 * UnicodeMapiValue and other readers share.
 */
using System.Text;
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values
{
    internal class BinaryMapiValue : MapiValue, ITextMapiValue
    {
        public byte[] Data { get; private set; }

        public override void Read(BinaryReader reader)
        {
            var length = (int)reader.ReadUInt32();
            Data = reader.ReadBytes(length);
            PadLengthTo4(reader, length);
        }

        internal static void PadLengthTo4(BinaryReader reader, int length)
        {
            if (length % 4 != 0)
            {
                // Skips the bytes that bring the total up to the next multiple of four. A length
                // of 5 gives 5 % 4 = 1, so 3 bytes are skipped; a length of 8 skips none.
                var mod4 = 4-length%4;
                reader.ReadBytes(mod4);
            }
        }

        public override string ToString()
        {   
            return string.Format("({0} bytes) {1}", Data.Length.ToString(), GetText(CommonEncodings.Default));
        }

        internal static string RemoveZeros(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            var result = new StringBuilder();
            foreach (var c in s)
            {
                // Every NUL character is dropped wherever it appears, not only at the end; null or
                // empty input is returned unchanged.
                if (c == 0x00)
                    continue;
                result.Append(c);
            }
            return result.ToString();
        }

        public string GetText(Encoding encoding)
        {
            return RemoveZeros(encoding.GetString(Data));
        }
    }
}
