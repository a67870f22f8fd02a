namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Affiche le retour du test de connection
	/// </summary>
	public enum ConnexionSqlServerTestResult
	{
		/// <summary>
		/// Se connecte avec succès.
		/// </summary>
		Connected = 0,
		/// <summary>
		/// Ne se connecte pas.
		/// </summary>
		Error = 1,
		/// <summary>
		/// Désactive la connection (ne fais pas de test).
		/// </summary>
		Disabled = 2
   }
}
