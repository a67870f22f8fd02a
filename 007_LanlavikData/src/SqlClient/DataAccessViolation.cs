/*
 * Plain data record for one database error: its kind, number and message, and the constraint,
 * table and column involved.
 */
namespace Lanlavik.Data.SqlClient
{
	public class DataAccessViolation
	{
		public const string Null = null;

		public SqlExceptionKind Kind { get; set; }

		public string ConstraintName { get; set; }

		public int ErrorNumber { get; set; }

		public string ErrorMessage { get; set; }

		public string TableName { get; set; }

		public string ColumnName { get; set; }
	}
}
