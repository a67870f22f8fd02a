/*
 * Describes an optional target server and database for admin connections. GetConnection falls back
 * to the default AdminIP connection when no data source is given, otherwise builds a new
 * connection from the AdminIP rule with that source and base name.
 */
using System.Data.SqlClient;

namespace Lanlavik.Data.Backup
{
    public class ContextConnection
    {
        public string DataSource { get; set; }
        public string BaseName { get; set; }

        public bool UseConnectionStringRule
        {
            get
            {
                // Only the data source decides the rule, so a base name set without a data source
                // is ignored.
                return string.IsNullOrEmpty(this.DataSource);
            }
        }

        public ContextConnection()
        {
            this.DataSource = string.Empty;
            this.BaseName = string.Empty;
        }

        public static SqlConnection GetConnection(ContextConnection contextConnection)
        {
            if (contextConnection == null || contextConnection.UseConnectionStringRule)
            {
                ConnectBase cb = new ConnectBase(ConnectionType.AdminIP);

                return cb.CurrentConnection;
            }
            else
            {
                // The returned SqlConnection is newly built and not opened here.
                return new SqlConnection(ConnectBase.CompleteConnectionString(new ConnectionStringRuleBase().AdminIP_DBConnectionString,
                    contextConnection.DataSource, contextConnection.BaseName, "", "", 0).ConnectionString);
            }
        }
    }
}
