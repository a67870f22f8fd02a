namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Etat de l'accès à la base de donnée.
	/// </summary>
	public enum DataBaseAccessStatus
	{
		/// <summary>
		/// Mode inconnu (cas ou on ne dispose pas des droits nécessaires à la lecture du paramètre de la base de données)
		/// </summary>
		Unknown = -1,
		/// <summary>
		/// Etat non lu (même valeur que <see cref="Unknown"/>).
		/// </summary>
		Error = Unknown,
		/// <summary>
		/// Mode multi-utilisateur (normal)
		/// </summary>
		MultiUser = 0,
		/// <summary>
		/// Mode mono-utilisateur: tout accés autre que le propriétaire (sysadmin) est désactivé.
		/// </summary>
		SingleUser = 1,
		/// <summary>
		/// Mode restreint aux membres des role serveur db_owner, dbcreator ou sysadmin
		/// </summary>
		RestrictedUser = 2
	}
}
