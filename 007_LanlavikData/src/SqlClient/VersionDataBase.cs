using System;
using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Mode de base de données
	/// </summary>
	public enum VersionDataBase
	{
		/// <summary>
		/// Version inférieure à la version en cours
		/// </summary>
		Lower,
		/// <summary>
		/// Version similaire à la version en cours 
		/// </summary>
		Equal,
		/// <summary>
		/// Version supérieure à la version en cours
		/// </summary>
		Greater,
   }
}
