using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using System;
using System.IO;
using System.Reflection;
using System.Transactions;

namespace Lanlavik.Progiciel
{
  /// <summary>
  /// Session of the services of the Progiciel tables on the default connection's database: the table's
  /// script (an embedded resource of Ressources/) creates it where it is missing, then the operation runs
  /// in the same transaction, committed when the result has no error.
  /// </summary>
  internal static class TableSession
  {
    internal static TResult Execute<TResult>(string tableScript, TResult br, Action<DataAccessSessionBase> operation) where TResult : BusinessResult
    {
      using (ConnectBase connection = ConnectBase.Create())
      using (var session = new DataAccessInternalSession(connection, TransactionScopeOption.Required, br))
      {
        using (var script = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(tableScript)))
        using (DataAccessCommand create = session.CreateSqlCommand(script.ReadToEnd()))
        {
          create.ExecuteNonQuery();
        }
        if (br.IsSuccess)
        {
          operation(session);
        }
        if (br.IsSuccess)
        {
          session.Complete();
        }
      }
      return br;
    }
  }
}
