namespace Lanlavik.Data
{
    /// <summary>
    /// État de remplissage d'un cache : complet ou partiel.
    /// </summary>
    public enum CacheState
    {
        /// <summary>Le cache ne contient qu'une partie des entités.</summary>
        Partial,
        /// <summary>Le cache contient toutes les entités.</summary>
        Complete,
    }
}
