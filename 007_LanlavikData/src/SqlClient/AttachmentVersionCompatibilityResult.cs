namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Résultat d'une tentative de validation de la copatibilité entre la base de donnée rattachée aux controls ("data source") et la macro de base de données associée.
	/// </summary>
	public enum AttachmentVersionCompatibilityResult
	{
		/// <summary>
		/// Résultat de compatibilité normal.
		/// </summary>
		Normal = 0x00,
		/// <summary>
		/// Résultat de compatibilité mais migration requise.
		/// </summary>
		Migration = 0x01,
		/// <summary>
		/// Résultat de compatibilité faux car la migration n'est pas possible.
		/// </summary>
		Incompatible = 0x02
	}
}
