namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Operation kinds
    /// </summary>
    public enum DataAccessCommandOperation
    {
        /// <summary>
        /// Non query command operation
        /// </summary>
        NonQuery,
        /// <summary>
        /// Reader command operation
        /// </summary>
        Reader,
        /// <summary>
        /// Scalar command operation
        /// </summary>
        Scalar
    }
}
