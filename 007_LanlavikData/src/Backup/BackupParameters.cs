/*
 * A plain bag of settings for a database backup or restore, with defaults set in the constructor.
 */
using System.Data.SqlClient;
using Lanlavik.Data.SqlClient;
using Lanlavik.Utilities;

namespace Lanlavik.Data.Backup
{
	public class BackupParameters
	{
		#region Propriétés

		public string BaseName { get; set; }

		public string DataSource { get; set; }

		public string PathOfBakFile { get; set; }

		public bool SimpleBackupFileName { get; set; }

		public int Timeout { get; set; }

		public ExecutionMonitor Monitor { get; set; }

		public bool RestoreNewDomain { get; set; }

		public string DataSetLabel { get; set; }

		public string OriginalDataSetLabel { get; set; }

		public string NewDataSetLabel { get; set; }

		public BackupUserDestination UserDestination { get; set; }

		public string ClientId { get; set; }

		public int DomainId { get; set; }

		public ApplicationDescription ApplicationInfo { get; set; }

		/// <summary>
		/// Can only be set inside this assembly; the constructor does not set it, so it starts as
		/// false.
		/// </summary>
		public bool IsEmployeeMachine { get; internal set; }

		#endregion

		#region Constructeurs et destructeur

		/// <summary>
		/// Sets Timeout to 600, the destination to Client and DomainId to -1 rather than 0; the
		/// reference settings stay null and the flags stay false.
		/// </summary>
		public BackupParameters()
		{
			// Par défaut
			BaseName = null;
			DataSource = null;
			PathOfBakFile = null;
			SimpleBackupFileName = false;
			Timeout = 600;
			Monitor = null;
			RestoreNewDomain = false;
			UserDestination = BackupUserDestination.Client;
			DomainId = -1;
			ClientId = null;
			ApplicationInfo = null;
		}

		#endregion
	}
}
