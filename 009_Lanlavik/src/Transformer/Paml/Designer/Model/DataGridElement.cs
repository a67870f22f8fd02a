/*
 * Declares the DataGrid element's attributes on top of the inherited colors. These are a Name
 * string, four Boolean flags, an enum-typed SelectionMode, and Items, SelectedItem and
 * SelectedItems as plain strings. It also has SelectedIndex as an integer, and every attribute is
 * tagged with ParentElementName "DataGrid".
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class DataGridElement : ControlType, IVisualElement
    {
        public DataGridElement()
        {
            Attributes.Add(new StringAttribute("Name")
            {
                ParentElementName = "DataGrid"
            });
            
            Attributes.Add(new BoolAttribute("DislayAlternatingRows")
            {
                ParentElementName = "DataGrid"
            });
            
            Attributes.Add(new BoolAttribute("AutoGenerateColumns")
            {
                ParentElementName = "DataGrid"
            });
            
            // CanUserAddRows and CanUserDeleteRows are constructed with true as a second argument,
            // while the other two flags use the name-only constructor.
            Attributes.Add(new BoolAttribute("CanUserAddRows", true)
            {
                ParentElementName = "DataGrid"
            });
            
            Attributes.Add(new BoolAttribute("CanUserDeleteRows", true)
            {
                ParentElementName = "DataGrid"
            });
            
            Attributes.Add(new SelectionModeEnumAttribute("SelectionMode")
            {
                ParentElementName = "DataGrid"
            });
            
            Attributes.Add(new StringAttribute("Items")
            {
                ParentElementName = "DataGrid"
            });
            
            // SelectedIndex is an IntAttribute here, so its value is numeric rather than text as
            // in TabControlElement.
            Attributes.Add(new IntAttribute("SelectedIndex")
            {
                ParentElementName = "DataGrid"
            });
            
            Attributes.Add(new StringAttribute("SelectedItem")
            {
                ParentElementName = "DataGrid"
            });
            
            Attributes.Add(new StringAttribute("SelectedItems")
            {
                ParentElementName = "DataGrid"
            });
        }
    }
}
