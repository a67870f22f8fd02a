/*
 * Plain result carrying only the business result and violations inherited from
 * DataAccessResultBase.
 */
namespace Lanlavik.Data.SqlClient
{
	public class DataAccessResult : DataAccessResultBase
	{
		public DataAccessResult(BusinessResult br)
			: base(br)
		{
		}

		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
		}
	}
}
