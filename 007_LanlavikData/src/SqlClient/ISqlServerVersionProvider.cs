using System;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Contrat de récupération de la version d'un serveur SQL.
	/// </summary>
	internal interface ISqlServerVersionProvider
	{
		/// <summary>
		/// Retourne la version du serveur SQL.
		/// </summary>
		Version GetSqlServerVersion(string dataSource);
	}
}
