namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Operation de requêtage
	/// </summary>
	/// <remarks>
	/// Attention : ne limitez pas les opérations. Ne faites jamais une classe IDataReader SurroundedByDataAccess pour remplacer
	/// un reader : il perd le benefice de connection pooling dynamique.
	/// </remarks>
	public enum SqlOperation
	{
		/// <summary>
		/// Execute Non Query
		/// </summary>
		NonQuery,
		/// <summary>
		/// Execute Reader
		/// </summary>
		Reader,
		/// <summary>
		/// Execute Scalar
		/// </summary>
		Scalar
   }
}
