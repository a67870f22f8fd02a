/*
 * Renders a loop block: the named value is read as a sequence and the inner tokens are rendered
 * once per element, appended in order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Limilabs.Mail.Templates.Parts
{
    class ForEachPart : TemplatePart
    {
        readonly string _collectionName;
        readonly List<TemplateToken> _tokens;

        public ForEachPart(string collectionName, List<TemplateToken> inner)
        {
            _collectionName = collectionName;
            _tokens = inner;
        }

        public override void Render(StringBuilder writer)
        {
            // One nested template serves every element; the enclosing provider stays attached
            // permanently so outer names remain visible, while each DataFrom replaces the previous
            // element, which is searched first as the latest provider.
            var template = new Template(_tokens).PermanentDataFrom(_dataProvider);
            var collection = (IEnumerable)_dataProvider.GetValue(_collectionName);

            foreach (var e in collection)
            {
                writer.Append(template.DataFrom(e).Render());
            }
        }
    }
}
