namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Constantes du DomainId
    /// </summary>
    public static class DomainComplementConstants
    {
        /// <summary>
        /// Internal only; its meaning is defined by the code that reads it.
        /// </summary>
        internal static readonly int CodeSecret = 1;
    }
}
