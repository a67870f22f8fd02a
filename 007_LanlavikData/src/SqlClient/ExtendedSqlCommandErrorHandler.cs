/*
 * Declares a callback receiving a SQL exception handler and business result.
 */
namespace Lanlavik.Data.SqlClient
{
	public delegate void ExtendedSqlCommandErrorHandler(SqlExceptionHandler seh,BusinessResult br);
}
