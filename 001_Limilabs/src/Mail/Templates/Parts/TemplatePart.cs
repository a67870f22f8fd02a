/*
 * Base for rendered template pieces: each part appends to a shared builder, and SetDataProvider
 * must be called before Render for parts that read data.
 */
using System.Text;
using Limilabs.Mail.Templates.Data;

namespace Limilabs.Mail.Templates.Parts
{
    abstract class TemplatePart
    {
        protected ITemplateDataProvider _dataProvider;
        public abstract void Render(StringBuilder writer);

        public virtual void SetDataProvider(ITemplateDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }
    }
}
