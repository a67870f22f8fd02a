/*
 * Adds ResetOwner to the owned-object contract and to IWorkingStateOwned's SetOwner.
 */
namespace Lanlavik.Data
{
    internal interface IOwnedBindableObjectBaseInternal : IOwnedBindableObjectBase, IWorkingStateOwned
    {
        void ResetOwner();
    }
}
