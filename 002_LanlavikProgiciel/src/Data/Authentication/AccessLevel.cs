namespace Lanlavik.Progiciel.Data.Authentication
{
    /// <summary>
    /// Access levels of a user.
    /// </summary>
    public enum AccessLevel
    {
        /// <summary>
        /// Anonymous access.
        /// </summary>
        Anonymous = 0,
        /// <summary>
        /// User access.
        /// </summary>
        User = 1,
        /// <summary>
        /// Domain administrator access.
        /// </summary>
        DomainAdmin = 2,
        /// <summary>
        /// User directory administrator access.
        /// </summary>
        UserDirectoryAdmin = 3
    }
}
