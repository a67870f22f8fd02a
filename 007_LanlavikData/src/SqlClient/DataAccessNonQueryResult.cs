/*
 * Result of a command that returns no rows; CommandResult holds the integer set by the code that
 * runs it.
 */
namespace Lanlavik.Data.SqlClient
{
	public class DataAccessNonQueryResult : DataAccessResultBase
	{
		public int CommandResult { get; set; }

		public DataAccessNonQueryResult(BusinessResult br)
			: base(br)
		{
		}

		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
		}
	}
}
