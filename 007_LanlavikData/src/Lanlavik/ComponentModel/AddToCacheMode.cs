namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// Façon d'ajouter le résultat d'une requête à un cache.
    /// </summary>
    public enum AddToCacheMode
    {
        /// <summary>N'ajoute que si la requête n'est pas déjà en cache.</summary>
        AddIfNotExists,
        /// <summary>Ajoute ou remplace.</summary>
        AddOrSet,
    }
}
