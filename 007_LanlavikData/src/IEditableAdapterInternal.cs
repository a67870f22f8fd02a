/*
 * Joins the three adapter contracts and adds a read-only UpdatingEntity object.
 */
namespace Lanlavik.Data
{
    internal interface IEditableAdapterInternal : IEditableAdapter, IEditableAdapterBase, IEditableAdapterBaseInternal
    {
        object UpdatingEntity { get; }
    }
}
