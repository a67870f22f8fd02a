/*
 * Holds the row count returned by ExecuteNonQuery, together with the BusinessResult passed to the
 * base.
 */
namespace Lanlavik.Data.SqlClient
{
	using Lanlavik.Data;


	public class DataAccessNonQueryResult : DataAccessResultBase
	{
		public DataAccessNonQueryResult(BusinessResult br)
			: base(br)
		{
		}

		public int CommandResult { get; set; }
		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
		}
	}
}
