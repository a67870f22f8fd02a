/*
 * Internal interface that declares no members, so implementing it only tags a type.
 */
namespace Lanlavik.Data
{
    internal interface IOwnedEditableObjectBaseInternal
    {
    }
}
