namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Contrat d'implantation pour les objets de description d'un paramètre de procédure stockée d'un schéma de base de données.
	/// </summary>
	public interface IDataAccessDBParameterDescription
	{
		/// <summary>
		/// Nom d'un paramètre SQL sans @.
		/// </summary>
		string ParameterName { get; }
	}
}
