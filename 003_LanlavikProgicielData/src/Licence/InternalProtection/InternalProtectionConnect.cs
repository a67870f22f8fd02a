using System.Data.SqlClient;

using Lanlavik.Data;
using Lanlavik.Data.SqlClient;

using Lanlavik.Progiciel.Data;

namespace Lanlavik.Progiciel.Data.Licence.InternalProtection {
  /// <summary>
  /// Classe de connexion à la base de données utilisée pour des actions de protection interne.
  /// </summary>
  internal class InternalProtectionConnect : Connect {
    internal InternalProtectionConnect ()
      : this(SqlHelper.MasterBaseName, ConnectionType.MachineSql) {
    }

    internal InternalProtectionConnect (string databaseName, ConnectionType connectionType)
      : base(databaseName, connectionType) {
      // Falls back to SqlHelper.DefaultDataSource when the configured rule yields no data source,
      // so protection actions always target the local machine SQL Server.
      ConnectionStringRuleBase forceConnectionBuilder = new FallbackDataSourceConnectionStringRule(ConnectBase.ConnectionStringRule, SqlHelper.DefaultDataSource);

      this.LocalConnectionStringRule = forceConnectionBuilder;

      // The connection is created after the rule is set, so it uses the fallback rule.
      this.CurrentConnection = this.CreateNewConnection();
    }

    /// <summary>
    /// DataSource de la connexion
    /// </summary>
    public string DataSource { get { return new SqlConnectionStringBuilder(ConnectionString).DataSource; } }
  }
}
