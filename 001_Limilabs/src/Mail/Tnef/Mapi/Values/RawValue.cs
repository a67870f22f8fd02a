/*
 * A value of fixed size. The byte count comes from the constructor, Read takes exactly that many
 * bytes with no 4-byte padding, and ToString decodes them with the default encoding.
 */
using Limilabs.Infrastructure;
using Limilabs.Infrastructure.IO;

namespace Limilabs.Mail.Tnef.Mapi.Values
{
    internal class RawValue : MapiValue
    {
        private readonly int _count;
        public byte[] Data { get; private set; }

        public RawValue(int count)
        {
            _count = count;
        }

        public override void Read(BinaryReader reader)
        {
            Data = reader.ReadBytes(_count);
        }

        public override string ToString()
        {
            return string.Format("({0} bytes) {1}", Data.Length.ToString(), CommonEncodings.Default.GetString(Data));
        }
    }
}
