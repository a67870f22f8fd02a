/*
 * Progress event data for storing a package. Besides the percentage and user state, it holds the
 * package, a fresh BusinessResult, and a process status that the sender fills in.
 */
using System.ComponentModel;
using Lanlavik.Data.Process;

namespace Lanlavik.Data.Backup
{
	public class BackupLocationStoringEventArgs : ProgressChangedEventArgs
	{
		#region Constructeurs et destructeur

		/// <summary>
		/// Starts at zero percent with no user state.
		/// </summary>
		public BackupLocationStoringEventArgs(PackageFileInfo packageFileInfo) : this(packageFileInfo, 0, null)
		{
		}

		public BackupLocationStoringEventArgs(PackageFileInfo packageFileInfo, int progressPercentage, object userState)
			: base(progressPercentage, userState)
		{
			BR = new BusinessResult();
			PackageFileInfo = packageFileInfo;
		}

		#endregion

		#region Propriétés

		public BusinessResult BR { get; private set; }

		public PackageFileInfo PackageFileInfo { get; private set; }

		public ProcessStatus ProcessStatus { get; set; }

		#endregion
	}
}
