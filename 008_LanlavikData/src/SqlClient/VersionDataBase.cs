namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Version data base state enumeration
    /// </summary>
    public enum VersionDataBase
    {
        /// <summary>
        /// Indicate the database version is lower than the version
        /// </summary>
        Lower = 0,
        /// <summary>
        /// Indicate the database version is equal to the version
        /// </summary>
        Equal = 1,
        /// <summary>
        /// Indicate the database version is greater than the version
        /// </summary>
        Greater = 2
    }
}
