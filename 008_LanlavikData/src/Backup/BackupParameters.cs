/*
 * Holds the settings for one backup or restore run as settable properties, with defaults filled in
 * by the constructor.
 */
using Lanlavik.Data.SqlClient;

namespace Lanlavik.Data.Backup
{
	/// <summary>
	/// Description résumée de BackupParameters.
	/// </summary>
	public class BackupParameters
	{
		public string BaseName
		{
			get;
			set;
		}

		public string DataSource
		{
			get;
			set;
		}

		public string PathOfBakFile
		{
			get;
			set;
		}

		public bool SimpleBackupFileName
		{
			get;
			set;
		}

		public string BakFileName
		{
			get;
			set;
		}

		public int Timeout
		{
			get;
			set;
		}

		public ExecutionMonitor Monitor
		{
			get;
			set;
		}
		
		public bool RestoreNewDomain
		{
			get;
			set;
		}

        public string DataSetLabel
        {
            get;
            set;
        }

        public string OriginalDataSetLabel
        {
            get;
            set;
        }

        public string NewDataSetLabel
        {
            get;
            set;
        }

        public BackupUserDestination UserDestination
        {
            get;
            set;
        }

        public string ClientId
        {
            get;
            set;
        }

        public int DomainId
        {
            get; set;
        }

        /// <summary>
        /// Settable only from within this assembly.
        /// </summary>
        public bool IsEmployeeMachine
        {
            get;
            internal set;
        }

        public ApplicationDescription ApplicationInfo
        {
            get;
            set;
        }

		/// <summary>
		/// Defaults are no base name, no data source and no .bak path, Timeout 600, no monitor, a
		/// Local user destination and DomainId -1; IsEmployeeMachine and the data set labels keep
		/// their type defaults, false and null.
		/// </summary>
		public BackupParameters()
		{
			BaseName = null;
			DataSource = null;
			PathOfBakFile = null;
			SimpleBackupFileName = false;
			Timeout = 600;
			this.Monitor = null;
			this.RestoreNewDomain = false;
            UserDestination = BackupUserDestination.Local;
            DomainId = -1;
            ClientId = null;
            ApplicationInfo = null;
		}
	}
}
