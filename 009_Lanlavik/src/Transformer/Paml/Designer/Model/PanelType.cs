/*
 * Abstract base for panel elements; unlike ControlType, it adds only a Background color and no
 * Foreground.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public abstract class PanelType : VisualElementType
    {
        public PanelType()
        {
            Attributes.Add(new ColorAttribute("Background")
            {
                ParentElementName = "PanelType"
            });
        }
    }
}
