namespace Lanlavik.Data.Internal
{
	/// <summary>
	/// Contrat d'implantation pour la possibilité d'activer et de désactiver le mécanisme d'appel du "Preview" lors de l'édition de données dans la collection pour l'ajout.
	/// </summary>
	/// <remarks>Cette interface ne doit pas être implantée manuellement, seul les EditableAdaptater ou les objets internes utilisés par les EditableAdaptater doivent l'être.</remarks>
	public interface IPreviewEditForAddingObject
	{
		/// <summary>
		/// Désactive la collection "PreviewEditForAddingObject" de l'objet courant.
		/// </summary>
		void DisableRoutedEventPreviewEdit();
		/// <summary>
		/// Active la collection "PreviewEditForAddingObject" de l'objet courant.
		/// </summary>
		void EnableRoutedEventPreviewEdit();
	}
}
