namespace Lanlavik.ComponentModel
{
    /// <summary>
    /// État d'un cache rempli de façon asynchrone.
    /// </summary>
    public enum AsyncCacheState
    {
        /// <summary>Le cache n'est pas (encore) complet.</summary>
        Partial,
        /// <summary>Le cache est complet.</summary>
        Complete,
    }
}
