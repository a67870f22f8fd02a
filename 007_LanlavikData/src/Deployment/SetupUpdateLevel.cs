namespace Lanlavik.Data.Deployment
{
	/// <summary>
	/// Niveau de la mise à jour livrée par un setup.
	/// </summary>
	public enum SetupUpdateLevel
	{
		/// <summary>
		/// Mise à jour recommandée.
		/// </summary>
		Recommanded = 0,
		/// <summary>
		/// Mise à jour importante.
		/// </summary>
		Important = 1,
		/// <summary>
		/// Mise à jour majeure.
		/// </summary>
		Major = 2,
		/// <summary>
		/// Mise à jour critique.
		/// </summary>
		Critical = 3,
	}
}
