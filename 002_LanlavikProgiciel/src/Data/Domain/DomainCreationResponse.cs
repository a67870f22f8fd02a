namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Responses to domain creation
    /// </summary>
    public enum DomainCreationResponse
    {
        /// <summary>
        /// Creation.
        /// </summary>
        Create = 0,
        /// <summary>
        /// Restore.
        /// </summary>
        Restore = 1,
        /// <summary>
        /// Migration.
        /// </summary>
        Migrate = 2,
        /// <summary>
        /// No choice.
        /// </summary>
        None = 3
    }
}
