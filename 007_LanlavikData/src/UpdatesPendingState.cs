namespace Lanlavik.Data
{
    /// <summary>
    /// Etat d'une ligne pour rejeu de MAJ
    /// </summary>
    // Pas de values description : constante interne.
    public enum UpdatesPendingState
	{
		/// <summary>
		/// La donnée n'a pas changé
		/// </summary>
		Unmodified,
		/// <summary>
		/// La donnée a été modifiée
		/// </summary>
		Modified,
		/// <summary>
		/// La donnée est en cours de création
		/// </summary>
		Adding,
		/// <summary>
		/// La donnée a été crée
		/// </summary>
		Added,
		/// <summary>
		/// La donnée a été supprimée
		/// </summary>
		Deleted
	}
}
