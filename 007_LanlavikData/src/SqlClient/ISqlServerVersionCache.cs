using System;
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
		/// <summary>
		/// Ajoute la version d'un serveur au cache.
		/// </summary>
		void Add(string dataSource, Version value);
	}
}
