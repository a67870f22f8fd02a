namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Contrat d'implantation pour les objets relatifs à l'utilisation d'un schéma de base de données.
	/// </summary>
	public interface IDataAccessSchemaElementDescription
	{
		/// <summary>
		/// Schéma de l'élément (généralement une description de la base de données).
		/// </summary>
		IDataAccessDBElementDescription Schema { get; set; }
	}
}
