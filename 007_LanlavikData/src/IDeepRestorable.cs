namespace Lanlavik.Data
{
    /// <summary>
    /// Objet qui sait se restaurer depuis un clone.
    /// </summary>
    public interface IDeepRestorable
    {
        void Restore(object clonedValue);
    }
}
