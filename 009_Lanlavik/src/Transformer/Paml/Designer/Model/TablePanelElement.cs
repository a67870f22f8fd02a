/*
 * TablePanel element: the panel Background plus HorizontalMargin and VerticalMargin as double
 * attributes.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class TablePanelElement : PanelType, IVisualElement
    {
        public TablePanelElement()
        {
            Attributes.Add(new DoubleAttribute("HorizontalMargin")
            {
                ParentElementName = "TablePanel"
            });
            
            Attributes.Add(new DoubleAttribute("VerticalMargin")
            {
                ParentElementName = "TablePanel"
            });
        }
    }
}
