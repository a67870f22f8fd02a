/*
 * Gives the Expander element an IsExpanded Boolean and an enum-typed ExpandDirection, alongside
 * the Label it inherits from LabeledContentControlType.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class ExpanderElement : LabeledContentControlType, IVisualElement
    {
        public ExpanderElement()
        {
            Attributes.Add(new BoolAttribute("IsExpanded")
            {
                ParentElementName = "Expander"
            });
       
            Attributes.Add(new ExpandDirectionEnumAttribute("ExpandDirection")
            {
                ParentElementName = "Expander"
            });
        }
    }
}
