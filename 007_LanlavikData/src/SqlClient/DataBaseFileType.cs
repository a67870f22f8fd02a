using System;
using Lanlavik.Resources;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Type de fichier
	/// </summary>
	public enum DatabaseFileType
	{
		/// <summary>
		/// Fichier de données
		/// </summary>
		Rows,
		/// <summary>
		/// Fichier de transactions (log)
		/// </summary>
		Log,
	}
}
