using System;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Event arg for sql command completion
    /// </summary>
    internal class SqlCommandExecutedEventArgs : EventArgs
    {
        /// <summary>
        /// Query
        /// </summary>
        public SqlQuery SqlQuery { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sqlQuery">Executed query</param>
        public SqlCommandExecutedEventArgs(SqlQuery sqlQuery)
        {
            // Carries the text, execution time and stack captured by DataAccessCommand.
            this.SqlQuery = sqlQuery;
        }
    }
}
