namespace Lanlavik.Data.Query
{
    /// <summary>
    /// Orientation du sens de navigation relativement au sens d'orientation du resultats
    /// de recherche passé en paramètre du constructeur.
    /// </summary>
    public enum NavigationRelativeToSearchOrientation
    {
        /// <summary>
        /// Même sens que l'orientation des résultats de recherche.
        /// </summary>
        Same = 0,
        /// <summary>
        /// Navigation dans l'autre sens que l'orientation des résultats de recherche.
        /// </summary>
        Reverse = 1,
    }
}
