/*
 * Completion event data for a stored package. It holds the package info with its final location
 * and a BusinessResult that carries any storage violations.
 */
using System;

namespace Lanlavik.Data.Backup
{
	public class BackupLocationStoredEventArgs : EventArgs
	{
		#region Constructeurs et destructeur

		public BackupLocationStoredEventArgs(PackageFileInfo packageFileInfo)
		{
			BR = new BusinessResult();
			PackageFileInfo = packageFileInfo;
		}

		#endregion

		#region Propriétés

		public BusinessResult BR { get; private set; }

		public PackageFileInfo PackageFileInfo { get; private set; }

		#endregion
	}
}
