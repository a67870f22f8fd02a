namespace Lanlavik.Data.Backup
{
	/// <summary>
	/// Objet standard pour sauvegarde et restauration.
	/// </summary>
	internal interface IMemento
	{
		/// <summary>
		/// Résultat du clonage.
		/// </summary>
		object ClonedObject
		{
			// Read-only, so a memento's clone is fixed once created; restoring writes back into
			// the original instead.
			get;
		}
		/// <summary>
		/// Objet d'origine.
		/// </summary>
		object OriginalObject
		{
			// The object the clone was taken from and the one Restore writes into.
			get;
		}
		/// <summary>
		/// Distribue les valeurs du clone vers l'original.
		/// </summary>
		/// <remarks>
		/// ! ATTENTION ! Cette méthode peut être appelée après "Restore" : Les données sont détruites
		/// dans le clone. Cette méthode DOIT être prévue pour supporter cet état des données.
		/// </remarks>
		void DistributeToParent(IMementoHost host);
		/// <summary>
		/// Restaure les éléments d'origine par ceux sauvegardés sans ajout ou supression d'item.
		/// </summary>
		/// <returns>Vrai si des modification ont été apportées à l'objet d'origine.</returns>
		bool Restore();
	}
}
