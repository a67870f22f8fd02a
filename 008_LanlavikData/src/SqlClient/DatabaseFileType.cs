namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Enumeration that represents the type of a database file.
    /// </summary>
    public enum DatabaseFileType
    {
        /// <summary>
        /// Database file.
        /// </summary>
        Rows = 0,
        /// <summary>
        /// Database log.
        /// </summary>
        Log = 1
    }
}
