/*
 * Abstract base for control elements: its constructor adds the Background and Foreground color
 * attributes before any derived constructor adds its own.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public abstract class ControlType : VisualElementType
    {
        public ControlType()
        {
            Attributes.Add(new ColorAttribute("Background")
            {
                ParentElementName = "ControlType"
            });
            
            Attributes.Add(new ColorAttribute("Foreground")
            {
                ParentElementName = "ControlType"
            });
        }
    }
}
