/*
 * Chooses the attribute wrapper for a TNEF block, first by data type and, for byte blocks, by
 * attribute ID, falling back to the plain TnefAttribute.
 */
namespace Limilabs.Mail.Tnef.Attributes
{
    internal class TnefAttributeFactory
    {
        public static TnefAttribute Create(TnefBlock block)
        {
            switch (block.DataType)
            {
                case TnefDataType.Date:
                    return new DateTimeAttribute(block);
                case TnefDataType.Byte:
                    switch (block.Id)
                    {
                        // MAPI property and attachment blocks are parsed into properties at
                        // creation time, so bad data surfaces as an exception from Create.
                        case TnefAttributeId.MapiProps:
                        case TnefAttributeId.Attachment:
                            return new MapiAttribute(block);
                        case TnefAttributeId.OEMCodepage:
                            return new EncodingAttribute(block);
                        default:
                            return new TnefAttribute(block);
                    }
                case TnefDataType.String:
                case TnefDataType.Text:
                    return new StringAttribute(block);
                default:
                    return new TnefAttribute(block);
            }
        }
    }
}
