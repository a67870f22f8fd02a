namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Result of the connection test to the sql server
    /// </summary>
    public enum ConnexionSqlServerTestResult
    {
        /// <summary>
        /// Server Connected
        /// </summary>
        Connected = 0,
        /// <summary>
        /// Failed to Connected Server
        /// </summary>
        Error = 1,
        /// <summary>
        /// Connecion testing is disabled
        /// </summary>
        Disabled = 2
    }
}
