/*
 * TabControl element with an IsExpanded Boolean and a SelectedIndex.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class TabControlElement : ControlType, IVisualElement
    {
        public TabControlElement()
        {
            Attributes.Add(new BoolAttribute("IsExpanded")
            {
                ParentElementName = "TabControl"
            });
            
            // SelectedIndex is held as a string here, whereas DataGridElement uses an
            // IntAttribute.
            Attributes.Add(new StringAttribute("SelectedIndex")
            {
                ParentElementName = "TabControl"
            });
        }
    }
}
