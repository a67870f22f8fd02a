/*
 * Navigator element attributes: a ButtonsAttribute named Buttons plus TargetGrid and Context
 * strings. TargetGrid is plain text, so nothing here checks that it names an existing grid.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class NavigatorElement : ControlType, IVisualElement
    {
        public NavigatorElement()
        {
            Attributes.Add(new ButtonsAttribute("Buttons")
            {
                ParentElementName = "Navigator"
            });
            
            Attributes.Add(new StringAttribute("TargetGrid")
            {
                ParentElementName = "Navigator"
            });
            
            Attributes.Add(new StringAttribute("Context")
            {
                ParentElementName = "Navigator"
            });
        }
    }
}
