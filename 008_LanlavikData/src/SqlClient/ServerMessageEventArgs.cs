/*
 * Carries one SqlError as event data, and ToString returns that error's own text.
 */
using System;
using System.Data.SqlClient;

namespace Lanlavik.Data.SqlClient
{

	public class ServerMessageEventArgs : EventArgs
	{
        #region Private Variables

        private readonly SqlError _sqlError;

        #endregion

        #region Public Properties

        public SqlError SqlError { get { return _sqlError; } }

        #endregion

        #region Constructors

        public ServerMessageEventArgs(SqlError sqlError)
        {
            _sqlError = sqlError;
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return _sqlError.ToString();
        }

        #endregion
	}
}
