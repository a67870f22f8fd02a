namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Contrat d'implantation pour les objets de description d'un élément du schéma de base de données.
	/// </summary>
	public interface IDataAccessDBElementDescription
	{
		/// <summary>
		/// Nom d'un élément du schéma de base de données.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Nom Sql d'un élément du schéma de base de données.
		/// </summary>
		string SqlName { get; }
	}
}
