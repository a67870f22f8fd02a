using System.Collections.Generic;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Contrat de vérification de la taille des bases de données.
	/// </summary>
	internal interface ISqlHelperCheckDataBaseSize
	{
		/// <summary>
		/// Vérifie la taille de toutes les bases de données.
		/// </summary>
		IEnumerable<string> CheckAllDatabasesSizes();
		/// <summary>
		/// Vérifie la taille d'une base de données.
		/// </summary>
		bool CheckDatabaseSize(string baseName);
		/// <summary>
		/// Vérifie la taille d'une base de données d'un serveur donné.
		/// </summary>
		bool CheckDatabaseSize(string dataSource, string baseName);
	}
}
