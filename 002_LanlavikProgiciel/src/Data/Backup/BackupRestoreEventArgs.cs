using System;

namespace Lanlavik.Progiciel.Data.Backup
{
	/// <summary>
	/// Cette classe représente les attributs requis lors de l'évènement intervenant avant le test de l'archive et à sa fin.
	/// </summary>
	public class BackupRestoreEventArgs : System.EventArgs
	{
		/// <summary>
		/// Description de l'archive ou package
		/// </summary>
		/// <remarks>Evaluation de la cohérance sans ouvrir de fichier / flux</remarks>
		public BackupDescription BackupDescription { get; private set; }

		/// <summary>
		/// Constructeur
		/// </summary>
		/// <param name="backupDescription">Description de l'archive ou package</param>
		public BackupRestoreEventArgs(BackupDescription backupDescription)
		{
			// The description is set once here; the private setter keeps event handlers from
			// replacing it.
			this.BackupDescription = backupDescription;
		}
	}
}
