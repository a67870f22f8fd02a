using System;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Data.Backup
{
	/// <summary>
	/// Patrimoine fonctionnel qui concerne les traitements permettant la sauvegarde groupée des domaines / basess luminessa dans un annuaire.
	/// "Boite noire" contenant des informations de contexte pour les sauvegardes.
	/// </summary>
	public class BackupContext
	{
        /// <summary>
        /// Filtre contenant les différents paramètre applicatifs liés à la base de donnée de l'entité.
        /// </summary>
        public DomainFilter DomainFilter { get; set; }

		/// <summary>
		/// Set only inside this assembly; callers can read it but not replace it.
		/// </summary>
		public Func<RestoreBackupPredicateArgs, bool> RestoreBackupPredicate { get; internal set; }
	}
}
