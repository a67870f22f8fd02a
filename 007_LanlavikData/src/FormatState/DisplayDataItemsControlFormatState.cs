/*
 * A serializable subtype of ExtendedDataGridFormatState that adds no members, so columns, groups,
 * equality and cloning all come from that base unchanged.
 */
using System.Runtime.Serialization;

namespace Lanlavik.Data.FormatState
{
    [DataContract]
    [KnownType(typeof(ExtendedDataGridFormatState))]
    [KnownType(typeof(DisplayDataItemsControlFormatState))]
    public class DisplayDataItemsControlFormatState : ExtendedDataGridFormatState
    {

    }
}
