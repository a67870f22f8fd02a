namespace Lanlavik.Data
{
    /// <summary>
    /// Objet dont le propriétaire peut être changé.
    /// </summary>
    internal interface IWorkingStateOwned
    {
        void SetOwner(OwnedBindableObjectBase owner);
    }
}
