/*
 * An img element whose alt text is read from the parsed attributes. It passes itself to the writer
 * with its ImgTag type.
 */
namespace Limilabs.Mail.Html2Text.Tags
{
    class ImgTag : Tag
    {
        public ImgTag(HtmlToken token) 
            : base(token)
        {
        }

        public string GetAlt()
        {
            return GetAttribute("alt");
        }

        public override void Write(IWriter writer)
        {
            writer.Write(this);
        }
    }
}
