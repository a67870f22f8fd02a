/*
 * Represents string and text attributes; ToString decodes the raw bytes with the default common
 * encoding.
 */
namespace Limilabs.Mail.Tnef.Attributes
{
    using Infrastructure;

    internal class StringAttribute : TnefAttribute
    {
        public StringAttribute(TnefBlock block) : base(block)
        {
        }

        public override string ToString()
        {
            return string.Format("Id={0}, {1}", Id, GetText(CommonEncodings.Default));
        }
    }
}
