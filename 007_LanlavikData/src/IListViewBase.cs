namespace Lanlavik.Data
{
    /// <summary>
    /// Liste de vues éditables.
    /// </summary>
    public interface IListViewBase
    {
        /// <summary>Ajoute une nouvelle vue et la retourne.</summary>
        object Add();
    /// <summary>Le propriétaire de la liste.</summary>
    OwnedBindableObjectBase Owner { get; }
    }
}
