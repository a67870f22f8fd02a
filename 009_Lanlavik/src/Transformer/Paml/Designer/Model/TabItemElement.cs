/*
 * TabItem element that adds nothing; it keeps the Label and color attributes of its bases.
 */
namespace Lanlavik.Transformer.Paml.Designer.Model
{
    public class TabItemElement : LabeledContentControlType
    {
        public TabItemElement()
        {
        }
    }
}
