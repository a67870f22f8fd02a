/*
 * Declares the attribute set of the designer's Button element. The ControlType base constructor
 * runs first and adds the Background and Foreground colors. This constructor then adds the
 * Content, Icon, Action and ActionParameter strings and an enum-typed Type, each tagged with
 * ParentElementName "Button".
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class ButtonElement : ControlType, IVisualElement
    {
        public ButtonElement()
        {
            Attributes.Add(new StringAttribute("Content")
            {
                ParentElementName = "Button"
            });
            
            Attributes.Add(new StringAttribute("Icon")
            {
                ParentElementName = "Button"
            });
            
            Attributes.Add(new StringAttribute("Action")
            {
                ParentElementName = "Button"
            });
            
            Attributes.Add(new StringAttribute("ActionParameter")
            {
                ParentElementName = "Button"
            });
            
            Attributes.Add(new ButtonTypeEnumAttribute("Type")
            {
                ParentElementName = "Button"
            });
        }
    }
}
