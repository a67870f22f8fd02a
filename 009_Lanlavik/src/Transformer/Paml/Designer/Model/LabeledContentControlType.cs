/*
 * Abstract base used by the Expander, GroupBox and TabItem elements that adds a Label string after
 * ControlType's colors.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public abstract class LabeledContentControlType : ControlType
    {
        public LabeledContentControlType()
        {
            Attributes.Add(new StringAttribute("Label")
            {
                ParentElementName = "LabeledContentControlType"
            });
        }
    }
}
