namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Types of command
	/// </summary>
	public enum DataAccessCommandType
	{
		/// <summary>
		/// Texte SQL
		/// </summary>
		Text,
		/// <summary>
		/// Procedure stockée SQL
		/// </summary>
		StoredProcedure,
		/// <summary>
		/// Retourne la table directement
		/// </summary>
		TableDirect  
   }
}
