/*
 * GroupBox element: the inherited Label and color attributes plus an Icon string.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class GroupBoxElement : LabeledContentControlType, IVisualElement
    {
        public GroupBoxElement()
        {
            Attributes.Add(new StringAttribute("Icon")
            {
                ParentElementName = "GroupBox"
            });
        }
    }
}
