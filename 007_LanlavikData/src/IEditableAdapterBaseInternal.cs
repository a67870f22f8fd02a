/*
 * Internal read-only access to the EditableAdapterFactory an adapter uses.
 */
namespace Lanlavik.Data
{
    internal interface IEditableAdapterBaseInternal
    {
        EditableAdapterFactory AdapterFactory { get; }
    }
}
