using System;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Type d'exception générée pendant une execution SQL
	/// </summary>
	public enum SqlExceptionKind
	{
		/// <summary>
		/// Clé primaire n'est pas unique
		/// </summary>
		PrimaryKey,
		/// <summary>
		/// Clé étrangère invalide
		/// </summary>
		ForeignKey,
		/// <summary>
		/// Constrainte non respecté (not null par exemple)
		/// </summary>
		Constraint,
		/// <summary>
		/// Erreur utilisateur : à traiter hors du framework car une erreur levée au niveau des DAO est une erreur récupérable (exemple : A.RAISERROR('Attention, erreur report file', 13, 1)).
		/// </summary>
		CustomError,
		/// <summary>
		/// Erreur framework non identifié, il faut rajouter un type ou traiter le cas à partir du SqlExceptionHandler global du framework
		/// </summary>
		Undefined,
		/// <summary>
		/// Le domaine de la base n'est pas celui attendu.
		/// </summary>
		BadDomain,
		/// <summary>
		/// Violation d'une contrainte d'unicité (clé primaire ou index unique).
		/// </summary>
		UniqueConstraintViolation,
		/// <summary>
		/// Violation d'une contrainte de clé étrangère.
		/// </summary>
		ForeignKeyConstraintViolation,
		/// <summary>
		/// Objet ou colonne inconnu, ou valeur nulle refusée.
		/// </summary>
		NakedClassName,
		/// <summary>
		/// Erreur métier levée par le code SQL (numéro 50000 et plus).
		/// </summary>
		BusinessError
	}
}
