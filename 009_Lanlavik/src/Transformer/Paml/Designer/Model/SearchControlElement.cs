/*
 * SearchControl element with TargetGrid and SearchText strings, alongside the Background and
 * Foreground colors from ControlType.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class SearchControlElement : ControlType, IVisualElement
    {
        public SearchControlElement()
        {
            Attributes.Add(new StringAttribute("TargetGrid")
            {
                ParentElementName = "SearchControl"
            });
            
            Attributes.Add(new StringAttribute("SearchText")
            {
                ParentElementName = "SearchControl"
            });
        }
    }
}
