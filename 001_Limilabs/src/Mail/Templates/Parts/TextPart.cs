/*
 * Holds a fixed piece of template text and appends it, unchanged, to the output when rendered.
 */
using System.Text;

namespace Limilabs.Mail.Templates.Parts
{
    class TextPart : TemplatePart
    {
        private readonly string _text;

        public TextPart(string text)
        {
            _text = text;
        }

        public override void Render(StringBuilder writer)
        {
            // A null text appends nothing.
            writer.Append(_text);
        }
    }
}
