using System.ComponentModel;

namespace Lanlavik.Data.Backup
{
	/// <summary>
	/// Interface pour les objets sauvegardables et restaurable.
	/// </summary>
	internal interface IMementoHost : IOwnedBindableObjectBase, INotifyPropertyChanged
	{
		/// <summary>
		/// Résultat de la sauvegarde.
		/// </summary>
		IMemento Memento
		{
			// Settable, so a host can attach or drop its memento after CreateMemento returns.
			get;
			// The child memento passed to CreateMemento lets one memento nest another.
			set;
		}
		/// <summary>
		/// Méthode de génération d'un mémento.
		/// </summary>
		IMemento CreateMemento(IMemento childMemento);
	}
}
