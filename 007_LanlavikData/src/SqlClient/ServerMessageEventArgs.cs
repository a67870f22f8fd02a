using System;
using System.Data.SqlClient;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Provides data for the server message events of <see cref="ExecutionMonitor" />.
    /// </summary>
    public class ServerMessageEventArgs : EventArgs
    {
        /// <summary>
        /// May be null: the constructor does not check it.
        /// </summary>
        private readonly SqlError _sqlError;

        public SqlError SqlError
        {
            get
            {
                return _sqlError;
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="Lanlavik.Data.SqlClient.ServerMessageEventArgs" /> class.
        /// </summary>
        /// <param name="sqlError">SQL error.</param>
        public ServerMessageEventArgs(SqlError sqlError)
        {
            // Stored as given; ToString and the dispatcher dereference it.
            _sqlError = sqlError;
        }

        /// <summary>
        ///  Gets the error message created or returned by SQL Server.
        /// </summary>
        /// <returns>The full text of the error.</returns>
        /// <filterpriority>2</filterpriority>
        public override String ToString()
        {
            // Throws if constructed with a null SqlError.
            return _sqlError.ToString();
        }
    }
}
