/*
 * Carries a backup description and an optional SQL Server instance to the restore predicate called
 * by BackupFilter.OnRestoreBackupSelected.
 */
using Lanlavik.Progiciel.Startup;

namespace Lanlavik.Progiciel.Data.Backup
{
	public class RestoreBackupPredicateArgs
	{
		public BackupDescription BackupDescription { get; private set; }
		public SqlServerInstance SqlServerInstance { get; private set; }

		/// <summary>
		/// SqlServerInstance stays null unless the two-argument constructor sets it.
		/// </summary>
		public RestoreBackupPredicateArgs(BackupDescription backupDescription)
		{
			this.BackupDescription = backupDescription;
			this.SqlServerInstance = null;
		}

		public RestoreBackupPredicateArgs(BackupDescription backupDescription, SqlServerInstance sqlServerInstance)
			: this(backupDescription)
		{
			this.SqlServerInstance = sqlServerInstance;
		}
	}
}
