/*
 * Names a database server and database and turns them into an SQL connection.
 */
using System.Data.SqlClient;

namespace Lanlavik.Data.Backup
{
	public class ContextConnection
	{
		#region Propriétés

		public string DataSource { get; set; }

		public string BaseName { get; set; }

		/// <summary>
		/// A null or empty DataSource, which is the constructor's default, means the standard admin
		/// connection is used.
		/// </summary>
		public bool UseConnectionStringRule
		{
			get
			{
				return string.IsNullOrEmpty(DataSource);
			}
		}

		#endregion

		#region Constructeurs et destructeur

		public ContextConnection()
		{
			DataSource = string.Empty;
			BaseName = string.Empty;
		}

		#endregion

		#region Méthodes

		public static SqlConnection GetConnection(ContextConnection contextConnection)
		{
			if (contextConnection == null || contextConnection.UseConnectionStringRule)
			{
				ConnectBase connectBase = new ConnectBase(ConnectionType.AdminIP);
				return connectBase.CurrentConnection;
			}

			// Otherwise the admin connection string template is filled with DataSource and
			// BaseName; the remaining arguments are two empty strings and zero.
			return new SqlConnection(ConnectBase.BuildConnectionString(new ConnectionStringRuleBase().AdminIP_DBConnectionString, contextConnection.DataSource, contextConnection.BaseName, "", "", 0).ConnectionString);
		}

		#endregion
	}
}
