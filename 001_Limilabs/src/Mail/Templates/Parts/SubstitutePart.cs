/*
 * Writes the value found under its name into the output; a null value writes nothing, and a
 * missing name raises whatever the provider throws.
 */
using System.Text;

namespace Limilabs.Mail.Templates.Parts
{
    class SubstitutePart : TemplatePart
    {
        readonly string _path;

        public SubstitutePart(string path)
        {
            _path = path;
        }

        public override void Render(StringBuilder writer)
        {
            var value = _dataProvider.GetValue(_path);
            if (value != null)
                writer.Append(value);
        }
    }
}
