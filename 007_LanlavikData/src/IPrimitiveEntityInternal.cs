/*
 * Internal read-write access to a value held as object, so a boxed value fits.
 */
namespace Lanlavik.Data
{
    internal interface IPrimitiveEntityInternal
    {
        object Value { get; set; }
    }
}
