/*
 * Chooses which stored backup at a location should be overwritten once the number kept there
 * reaches a limit. GetBackupToUpdate loads the package list once through WorkSpaceManager using
 * PackageFilter. It then compares GeneratedDate values through FindBackup to take the newest
 * backup, or the oldest one when the newest predates today. The list is cached in the instance,
 * and SetDescriptions can supply it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lanlavik.Data.Internal;
using Lanlavik.Data.Package;
using Lanlavik.Data.Resources;

namespace Lanlavik.Data.Backup
{
	public class TurnOverManager
	{
		/// <summary>
		/// Limit used by the parameterless constructor.
		/// </summary>
		public const int DefaultEndDomainTurnOver = 5;

		private int _numberOfBackupsToKeep;

		private System.Collections.Generic.IEnumerable< PackageFileInfo > _descriptions;

		public TurnOverManager()
		{
			_descriptions = null;
			_numberOfBackupsToKeep = DefaultEndDomainTurnOver;
		}

		/// <param name="numberOfBackupsToKeep"></param>
		public TurnOverManager( int numberOfBackupsToKeep )
		{
			NumberOfBackupsToKeep = numberOfBackupsToKeep;
		}

		public int NumberOfBackupsToKeep
		{
			get
			{
				return _numberOfBackupsToKeep;
			}
			set
			{
				_numberOfBackupsToKeep = value;
			}
		}

		/// <param name="location"></param>
		/// <returns></returns>
		public PackageFileInfo GetBackupToUpdate( BackupLocation location )
		{
			PackageFileInfo backupFileInfo = null;

			// Returns null while fewer backups than NumberOfBackupsToKeep exist; with a limit of 0
			// or less, any non-empty list qualifies. With a limit of 5 and 5 backups, a newest
			// backup made today is reused, while a newest one from yesterday makes the oldest the
			// one to update.
			System.Collections.Generic.IEnumerable< PackageFileInfo > descriptions = GetDescriptions( location );
			if ( descriptions != null && descriptions.Any() && descriptions.Count() >= NumberOfBackupsToKeep ) 
			{
				backupFileInfo = FindNewestBackup( location );
				//si la sauvegarde la plus récente date d'avant aujourd'hui,
				//on cherche la plus ancienne
				if ( backupFileInfo != null )
				{
					if ( backupFileInfo.ContainerRootDescription.GeneratedDate < DateTime.Today )
						backupFileInfo = FindOldestBackup( location );
				}
				if ( backupFileInfo == null )
					throw new PackageException("The backup's rotation was failed." );
		}
			return backupFileInfo;
		}

		/// <param name="location"></param>
		/// <returns></returns>
		private PackageFileInfo FindNewestBackup( BackupLocation location )
		{
			// Replaces the candidate only when the next date is strictly later, so among equal
			// dates the first one listed wins.
			return FindBackup( location, delegate( PackageFileInfo previousDescription, PackageFileInfo nextDescription ) {
				if ( previousDescription.ContainerRootDescription.GeneratedDate < nextDescription.ContainerRootDescription.GeneratedDate )
					return true;
				return false;
			} );
		}

		/// <param name="location"></param>
		/// <returns></returns>
		private PackageFileInfo FindOldestBackup( BackupLocation location )
		{
			return FindBackup( location, delegate( PackageFileInfo previousDescription, PackageFileInfo nextDescription ) {
				if ( previousDescription.ContainerRootDescription.GeneratedDate > nextDescription.ContainerRootDescription.GeneratedDate )
					return true;
				return false;
			} );
		}

		/// <param name="location"></param>
		/// <param name="matcher"></param>
		/// <returns></returns>
		private PackageFileInfo FindBackup( BackupLocation location, Func< PackageFileInfo, PackageFileInfo, bool > matcher )
		{
			PackageFileInfo backupCandidate = null;
			System.Collections.Generic.IEnumerable< PackageFileInfo > storedDescriptions = GetDescriptions( location );
			if ( storedDescriptions != null )
			{
				foreach ( PackageFileInfo data in storedDescriptions )
				{
					// The first element seeds the candidate, and each later one replaces it when
					// matcher(candidate, next) is true; a null or empty list gives null.
					if ( backupCandidate == null || 
					   ( backupCandidate != null && matcher( backupCandidate, data ) ) )
					{
							backupCandidate = data;
					}
				}
			}
			return backupCandidate;
		}

		/// <param name="location"></param>
		/// <returns></returns>
		internal System.Collections.Generic.IEnumerable< PackageFileInfo > GetDescriptions( BackupLocation location )
		{
			// Loaded only on the first call, so later calls return that list even for another
			// location or a changed PackageFilter; if the search returns null, nothing is cached
			// and the next call searches again.
			if ( _descriptions == null )
			{
				WorkSpaceManager manager = new WorkSpaceManager();
				PackageFileInfoCollection backups = manager.ResearchBackupsFrom( location, PackageFilter );
				if ( backups != null )
					_descriptions = backups.NotFilteredPackages;
			}
			return _descriptions;
		}

		/// <param name="backups"></param>
		internal void SetDescriptions( System.Collections.Generic.IEnumerable< PackageFileInfo > backups )
		{
			// Replaces the cached list so later calls skip the search; passing null makes the next
			// call search again.
			_descriptions = backups;
		}

		public PackageFilter PackageFilter
		{
			get;
			set;
		}
	}
}
