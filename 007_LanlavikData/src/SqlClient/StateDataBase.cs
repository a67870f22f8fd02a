namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Etat de la base de donnée
	/// </summary>
	public enum StateDataBase
	{
		/// <summary>
		/// Base de donnée utilisable pour les requêtes
		/// </summary>
		Online,
		/// <summary>
		/// Base en cours de restauration
		/// </summary>
		Restoring,
		/// <summary>
		/// Base en cours de recouvrement (Apres un arret plus ou moins brutal du serveur)
		/// </summary>
		Recovering,
		/// <summary>
		/// Base en attente de recouvrement
		/// </summary>
		RecoveryPending,
		/// <summary>
		/// Base douteuse (endommagée)
		/// </summary>
		Suspect,
		/// <summary>
		/// Base mise en état d'urgence par l'administrateur (restauration de log seul par exemple) 
		/// </summary>
		Emergency,
		/// <summary>
		/// Base mise hors ligne
		/// </summary>
		Offline,
		/// <summary>
		/// Base en cours de livraison par la fonctionnalité de logshipping (mode veil)
		/// </summary>
		Copying,
	}
}
