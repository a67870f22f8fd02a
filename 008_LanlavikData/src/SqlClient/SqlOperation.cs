using System.Data.SqlClient;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Kind of sql operation
    /// </summary>
    public enum SqlOperation
    {
        /// <summary>
        /// Non query sql command
        /// </summary>
        NonQuery,
        /// <summary>
        /// Sql command reader
        /// </summary>
        Reader,
        /// <summary>
        /// Scalar sql command reader
        /// </summary>
        Scalar
    }
}
