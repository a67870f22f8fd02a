/*
 * Reads an attribute's first four bytes little-endian as a code page number and resolves it to a
 * .NET Encoding.
 */
namespace Limilabs.Mail.Tnef.Attributes
{
    using System.Text;

    internal class EncodingAttribute : TnefAttribute
    {
        public EncodingAttribute(TnefBlock block) : base(block)
        {
        }

        public Encoding GetEncoding()
        {
            uint codePage = (uint) (this._block.Data[0] + (this._block.Data[1] << 8) + (this._block.Data[2] << 16) + (this._block.Data[3] << 24));
            // Throws if the runtime does not support that code page.
            return Encoding.GetEncoding((int) codePage);
        }

        public override string ToString()
        {
            return string.Format("Id={0}, {1}", Id, GetEncoding().WebName);
        }
    }
}
