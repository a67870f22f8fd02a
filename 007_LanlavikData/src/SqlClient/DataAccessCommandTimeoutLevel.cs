namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Niveau de timeout SQL
	/// </summary>
	public enum DataAccessCommandTimeoutLevel
	{
		/// <summary>
		/// Normal
		/// </summary>
		Normal,
		/// <summary>
		/// Temps long
		/// </summary>
		Special
	}
}
