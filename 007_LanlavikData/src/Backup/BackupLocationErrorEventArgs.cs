/*
 * Error event data for a failed store of a package file. It pairs the exception with the package,
 * a fresh BusinessResult for violations and a settable process status.
 */
using System;
using System.IO;
using Lanlavik.Data.Process;

namespace Lanlavik.Data.Backup
{
	public class BackupLocationErrorEventArgs : ErrorEventArgs
	{
		public BackupLocationErrorEventArgs(PackageFileInfo packageFileInfo, Exception exception)
			: base(exception)
		{
			BR = new BusinessResult();
			PackageFileInfo = packageFileInfo;
		}

		#region Propriétés

		public BusinessResult BR { get; private set; }

		public PackageFileInfo PackageFileInfo { get; private set; }

		public ProcessStatus ProcessStatus { get; set; }

		#endregion
	}
}
