using Lanlavik.Resources;

namespace Lanlavik.Data.Task
{
	/// <summary>
	/// Etat d'exécution d'un traitement serveur géré par le gestionnaire de traitement
	/// </summary>
	public enum QueueTaskStatus
	{
		/// <summary>
		/// Etat "Undefined"
		/// </summary>
		[EnumValueDescription("Undefined", "Undefined")]
		Undefined,
		/// <summary>
		/// Etat "En cours"
		/// </summary>
		[EnumValueDescription("Processing ...", "Running")]
		Running,
		/// <summary>
		/// Etat "Terminé avec succès"
		/// </summary>
		[EnumValueDescription("Succeeded", "Succeeded")]
		Succeeded,
		/// <summary>
		/// Etat "En attente" (pour démarrage en mode "différé" uniquement)
		/// </summary>
		[EnumValueDescription("Waiting", "Waiting")]
		Waiting,
		/// <summary>
		/// Etat "Terminé en erreur"
		/// </summary>
		[EnumValueDescription("Aborted", "Failed")]
		Failed,
		/// <summary>
		/// Flux de données imcomplet, dépasse le timeout.
		/// </summary>
		[EnumValueDescription("Incomplete", "Incomplete")]
		Incomplete
	}
}
