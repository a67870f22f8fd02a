/*
 * Top-level Form element with a Title string and an enum-typed ResizeMode; unlike most element
 * types here, it does not implement IVisualElement.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class FormElement : ControlType
    {
        public FormElement()
        {
            Attributes.Add(new StringAttribute("Title")
            {
                ParentElementName = "Form"
            });
            
            Attributes.Add(new ResizeModeEnumAttribute("ResizeMode")
            {
                ParentElementName = "Form"
            });
        }
    }
}
