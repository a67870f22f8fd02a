namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Level of command execution to manage connect timeout value
    /// </summary>
    public enum DataAccessCommandTimeoutLevel
    {
        /// <summary>
        /// The command executed have a normal timeout
        /// </summary>
        Normal,

        /// <summary>
        /// The command executed have a special timeout
        /// </summary>
        Special
    }
}
