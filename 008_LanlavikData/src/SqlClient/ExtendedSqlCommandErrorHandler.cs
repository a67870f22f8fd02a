using System;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// An event to notify the caller via the business result of sql execption catching.
    /// </summary>
    /// <param name="seh">Sql Exception Handler</param>
    /// <param name="br">Business Result</param>
    public delegate void ExtendedSqlCommandErrorHandler(SqlExceptionHandler seh, BusinessResult br);
}
