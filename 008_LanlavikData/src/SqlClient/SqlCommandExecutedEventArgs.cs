/*
 * Carries the SqlQuery snapshot raised by DataAccessCommand's debug-only SqlCommandExecuted event.
 */
namespace Lanlavik.Data.SqlClient
{
	using System;
	using Lanlavik.Data;

	internal class SqlCommandExecutedEventArgs : EventArgs
	{
		public SqlQuery SqlQuery { get; set; }


		public SqlCommandExecutedEventArgs(SqlQuery sqlQuery)
		{
			this.SqlQuery = sqlQuery;
		}
	}
}
