namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Cache des versions des serveurs SQL.
	/// </summary>
	internal interface ISqlServerVersionCache : ISqlServerVersionProvider
	{
		/// <summary>
		/// Retire la version d'un serveur du cache.
		/// </summary>
		void Remove(string dataSource);
		/// <summary>
		/// Vide le cache.
		/// </summary>
		void Clear();
	}
}
