/*
 * Turns one PAML XML node into a designer model element. The node's name picks a model type from a
 * static name-to-type table, and unmapped nodes become a RawElement carrying that name. Transform
 * fills the element's attributes and registers it for indexed naming. It then passes the children
 * to PamlToModelHelper with the element's Id and appends the element to the transformer's result
 * last. Null nodes and unmapped comments yield false and create nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Lanlavik.Transformer.Paml.Designer;
using Lanlavik.Transformer.Paml.Designer.Model;
using Lanlavik.Transformer.Paml.Designer.Transformation;

namespace Lanlavik.Transformer.Paml.Designer.Transformation.PamlToModel.Templates
{
    public class PamlElementGenericTemplate : PamlElementTemplateBase<PamlToModelTransformer>
    {
        /// <summary>
        /// The table is static, and the indexer assigns rather than adds, so building another
        /// template does not throw on repeated keys. It does reset these names to their built-in
        /// types, replacing any RegisterPamlItem entry with the same name.
        /// </summary>
        public PamlElementGenericTemplate()
        {
            _elementNameModelType["Raw"] = typeof(RawElement);
            _elementNameModelType["ContextMenuItem"] = typeof(ContextMenuItemElement);
            _elementNameModelType["Input"] = typeof(InputElement);
            _elementNameModelType["Value"] = typeof(ValueElement);
            _elementNameModelType["ContextMenu"] = typeof(ContextMenuElement);
            _elementNameModelType["TextInputSetting"] = typeof(TextInputSettingElement);
            _elementNameModelType["RichTextInputSetting"] = typeof(RichTextInputSettingElement);
            _elementNameModelType["DecimalInputSetting"] = typeof(DecimalInputSettingElement);
            _elementNameModelType["DoubleInputSetting"] = typeof(DoubleInputSettingElement);
            _elementNameModelType["CurrencyInputSetting"] = typeof(CurrencyInputSettingElement);
            _elementNameModelType["IntInputSetting"] = typeof(IntInputSettingElement);
            _elementNameModelType["DateInputSetting"] = typeof(DateInputSettingElement);
            _elementNameModelType["BoolInputSetting"] = typeof(BoolInputSettingElement);
            _elementNameModelType["ListMultiInputSetting"] = typeof(ListMultiInputSettingElement);
            _elementNameModelType["ListSingleInputSetting"] = typeof(ListSingleInputSettingElement);
            _elementNameModelType["RadioInputSetting"] = typeof(RadioInputSettingElement);
            _elementNameModelType["LabelInputSetting"] = typeof(LabelInputSettingElement);
            _elementNameModelType["Button"] = typeof(ButtonElement);
            _elementNameModelType["Expander"] = typeof(ExpanderElement);
            _elementNameModelType["GroupBox"] = typeof(GroupBoxElement);
            _elementNameModelType["Navigator"] = typeof(NavigatorElement);
            _elementNameModelType["SearchControl"] = typeof(SearchControlElement);
            _elementNameModelType["TablePanel"] = typeof(TablePanelElement);
            _elementNameModelType["TableColumnDefinition"] = typeof(TableColumnDefinitionElement);
            _elementNameModelType["TableRow"] = typeof(TableRowElement);
            _elementNameModelType["TableBlank"] = typeof(TableBlankElement);
            _elementNameModelType["TabControl"] = typeof(TabControlElement);
            _elementNameModelType["TabItem"] = typeof(TabItemElement);
            _elementNameModelType["DataGrid"] = typeof(DataGridElement);
            _elementNameModelType["InputColumn"] = typeof(InputColumnElement);
            _elementNameModelType["ColumnGroup"] = typeof(ColumnGroupElement);
            _elementNameModelType["Values"] = typeof(ValuesElement);
            _elementNameModelType["InputSettings"] = typeof(InputSettingsElement);
            _elementNameModelType["Form"] = typeof(FormElement);
            // Dotted keys match property-element nodes such as <Input.Setting> by their full name,
            // giving each owner and property pair its own model type.
            _elementNameModelType["ContextMenu.Items"] = typeof(ContextMenu_ItemsElement);
            _elementNameModelType["Input.Setting"] = typeof(Input_SettingElement);
            _elementNameModelType["Input.Value"] = typeof(Input_ValueElement);
            _elementNameModelType["Input.ContextMenu"] = typeof(Input_ContextMenuElement);
            _elementNameModelType["Button.ContextMenu"] = typeof(Button_ContextMenuElement);
            _elementNameModelType["Expander.ContextMenu"] = typeof(Expander_ContextMenuElement);
            _elementNameModelType["GroupBox.ContextMenu"] = typeof(GroupBox_ContextMenuElement);
            _elementNameModelType["Navigator.ContextMenu"] = typeof(Navigator_ContextMenuElement);
            _elementNameModelType["TablePanel.TableColumnDefinitions"] = typeof(TablePanel_TableColumnDefinitionsElement);
            _elementNameModelType["TablePanel.TableRows"] = typeof(TablePanel_TableRowsElement);
            _elementNameModelType["TablePanel.ContextMenu"] = typeof(TablePanel_ContextMenuElement);
            _elementNameModelType["TabControl.Items"] = typeof(TabControl_ItemsElement);
            _elementNameModelType["TabControl.ContextMenu"] = typeof(TabControl_ContextMenuElement);
            _elementNameModelType["TabItem.ContextMenu"] = typeof(TabItem_ContextMenuElement);
            _elementNameModelType["DataGrid.Columns"] = typeof(DataGrid_ColumnsElement);
            _elementNameModelType["DataGrid.ColumnGroups"] = typeof(DataGrid_ColumnGroupsElement);
            _elementNameModelType["DataGrid.ContextMenu"] = typeof(DataGrid_ContextMenuElement);
            _elementNameModelType["InputColumn.Setting"] = typeof(InputColumn_SettingElement);
            _elementNameModelType["InputColumn.Value"] = typeof(InputColumn_ValueElement);
        }

        /// <summary>
        /// Uses the default case-sensitive ordinal comparer, so "button" does not match "Button"
        /// and becomes a RawElement.
        /// </summary>
        private static Dictionary<string, Type> _elementNameModelType = new Dictionary<string, Type>();

        /// <summary>
        /// Adds or replaces one mapping; a null descriptor, null or empty PamlName, or null
        /// EntityType is ignored silently.
        /// </summary>
        internal static void RegisterPamlItem(PamlItemDescriptor pamlItem)
        {
            if (pamlItem != null && !string.IsNullOrEmpty(pamlItem.PamlName) && pamlItem.EntityType != null)
            {
                _elementNameModelType[pamlItem.PamlName] = pamlItem.EntityType;
            }
        }

        public override bool Transform(XmlNode node)
        {
            if (node == null)
            {
                return false;
            }

            ElementBase element = null;
            // Matches the full Name, prefix included, so a node named x:Button is not treated as
            // Button.
            if (_elementNameModelType.ContainsKey(node.Name))
            {
                // Needs a public parameterless constructor, where each element builds its
                // attribute list; otherwise MissingMethodException is thrown, and a type not
                // deriving from ElementBase throws InvalidCastException.
                element = (ElementBase)System.Activator.CreateInstance(_elementNameModelType[node.Name]);
            }
            else
            {
                // Only unmapped comments are dropped; text nodes named "#text" and other unknown
                // nodes become RawElement instances.
                if (node.NodeType == XmlNodeType.Comment)
                {
                    return false;
                }

                element = new RawElement(node.Name);
            }
            PamlToModelHelper.FillAttributes(element, node);
            PamlIndexedNameHelper.RegisterForIndexing(element);
            PamlToModelHelper.TransformChildren(Transformer, node, element.Id);
            // Appended only after TransformChildren returns, so anything that call adds to
            // Result.Elements comes before this element.
            Transformer.Result.Elements.Add(element);
            return true;
        }
    }
}
