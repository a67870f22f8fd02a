/*
 * Internal contract with one parameterless BeginEditNew call that returns nothing.
 */
namespace Lanlavik.Data
{
    internal interface IEditableObjectInternal
    {
        void BeginEditNew();
    }
}
