/*
 * Base for HTML elements that keep their source token and render themselves to an IWriter.
 */
namespace Limilabs.Mail.Html2Text.Tags
{
    abstract class HtmlElement
    {
        protected HtmlElement(HtmlToken token)
        {
            Token = token;
        }

        public HtmlToken Token { get; private set; }

        public abstract void Write( IWriter writer );

    }
}
