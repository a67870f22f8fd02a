/*
 * Declares the attributes of an Input element beyond the inherited Background and Foreground
 * colors. These are its Value and Setting, and a Label whose placement and look come from
 * LabelOrientation, LabelWidth, LabelWeight, LabelStyle, LabelDecoration, LabelForeground and
 * LabelWrapping. Each attribute is tagged with ParentElementName "Input".
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class InputElement : ControlType, IVisualElement
    {
        public InputElement()
        {
            Attributes.Add(new StringAttribute("Value")
            {
                ParentElementName = "Input"
            });
            
            // Setting uses its own SettingAttribute type rather than a plain string.
            Attributes.Add(new SettingAttribute("Setting")
            {
                ParentElementName = "Input"
            });
            
            Attributes.Add(new StringAttribute("Label")
            {
                ParentElementName = "Input"
            });
            
            Attributes.Add(new LabelOrientationEnumAttribute("LabelOrientation")
            {
                ParentElementName = "Input"
            });

            // LabelWidth is the only numeric attribute here and is held as a double.
            Attributes.Add(new DoubleAttribute("LabelWidth")
            {
                ParentElementName = "Input"
            });
            
            Attributes.Add(new LabelWeightEnumAttribute("LabelWeight")
            {
                ParentElementName = "Input"
            });
            
            Attributes.Add(new LabelStyleEnumAttribute("LabelStyle")
            {
                ParentElementName = "Input"
            });
            
            Attributes.Add(new LabelDecorationEnumAttribute("LabelDecoration")
            {
                ParentElementName = "Input"
            });
            
            // LabelForeground is a separate color from the inherited Foreground.
            Attributes.Add(new ColorAttribute("LabelForeground")
            {
                ParentElementName = "Input"
            });
            
            Attributes.Add(new TextWrappingEnumAttribute("LabelWrapping")
            {
                ParentElementName = "Input"
            });
        }
    }
}
