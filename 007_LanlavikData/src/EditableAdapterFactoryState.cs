namespace Lanlavik.Data
{
    /// <summary>
    /// État d'une fabrique d'adaptateurs.
    /// </summary>
    public enum EditableAdapterFactoryState
    {
        /// <summary>Consultation : aucune édition en cours.</summary>
        Browse,
        /// <summary>Édition en cours.</summary>
        Edit,
    }
}
