/*
 * Chooses which existing backup at a location to overwrite once the number of kept backups has
 * reached a limit, five by default. GetBackupToUpdate loads the backup list once through
 * WorkSpaceManager, filtered by PackageFilter, and caches it. It then scans the list with date
 * comparers to find the newest entry and, when needed, the oldest. Every later call reuses the
 * cached list whatever location is passed, and SetDescriptions can replace that list directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Data.Package;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Manage the turn over
    /// </summary>
    public class TurnOverManager
    {
        public const int DefaultEndDomainTurnOver = 5;

       #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public TurnOverManager()
        {
            _descriptions = null;
            _numberOfBackupsToKeep = DefaultEndDomainTurnOver;
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="numberOfBackupsToKeep">Number of backups to keep</param>
        public TurnOverManager(int numberOfBackupsToKeep)
        {
            // Only the limit is set here, with no range check, so a limit of zero or below makes
            // any non-empty list trigger rotation.
            NumberOfBackupsToKeep = numberOfBackupsToKeep;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Gets a backup to update
        /// </summary>
        /// <param name="location">locationoftheBackup</param>
        /// <returns>Backup to update</returns>
        public PackageFileInfo GetBackupToUpdate(BackupLocation location)
        {
            PackageFileInfo descriptionToUpdate = null;

            IEnumerable<PackageFileInfo> descriptions = GetDescriptions(location);
            // If the list is below the limit or no backups are found, the method returns null and
            // no existing backup is chosen.
            if (descriptions != null && descriptions.Count() > 0)
            {
                if (descriptions.Count() >= NumberOfBackupsToKeep)
                {
                    descriptionToUpdate = FindNewestBackup(location);

                    // DateTime.Today is midnight of the current day, so a newest backup made today
                    // is overwritten in place, and otherwise the oldest one is. Example with limit
                    // 5 and five backups: a newest backup generated today at 09:00 is returned,
                    // but if the newest dates from yesterday, the oldest is returned.
                    if (descriptionToUpdate != null
                        && descriptionToUpdate.ContainerRootDescription.GeneratedDate < DateTime.Today)
                    {
                        descriptionToUpdate = FindOldestBackup(location);
                    }

                    if (descriptionToUpdate == null)
                    {
                        // Thrown when the scans find no backup even though the list was not empty.
                        throw new Data.Package.PackageException("The backup's rotation was failed.");
                    }
                }
            }

            return descriptionToUpdate;
        }

        /// <summary>
        /// Finds the newest backup
        /// </summary>
        /// <param name="location">Backup's location</param>
        /// <returns>backup's description</returns>
        private PackageFileInfo FindNewestBackup(BackupLocation location)
        {
            // The matcher replaces the current pick when that pick is strictly older than the
            // candidate, so the latest GeneratedDate wins, and on a tie the entry enumerated first
            // is kept.
            return FindBackup(location, (previousDescription, nextDescription) =>
                {
                    return previousDescription.ContainerRootDescription.GeneratedDate < nextDescription.ContainerRootDescription.GeneratedDate;
                });
        }

        /// <summary>
        /// Finds the oldest backup
        /// </summary>
        /// <param name="location">Backup's location</param>
        /// <returns>backup's description</returns>
        private PackageFileInfo FindOldestBackup(BackupLocation location)
        {
            // The comparison is reversed here: the earliest GeneratedDate wins, and ties keep the
            // entry enumerated first.
            return FindBackup(location, (previousDescription, nextDescription) =>
            {
                return previousDescription.ContainerRootDescription.GeneratedDate > nextDescription.ContainerRootDescription.GeneratedDate;
            });
        }

        /// <summary>
        /// Finds a backup
        /// </summary>
        /// <param name="location">Backup's location</param>
        /// <param name="matcher">Method's research</param>
        /// <returns>backup's description</returns>
        PackageFileInfo FindBackup(BackupLocation location, Func<PackageFileInfo, PackageFileInfo, bool> matcher)
        {
            PackageFileInfo descriptionBackup = null;

            IEnumerable<PackageFileInfo> descriptions = GetDescriptions(location);
            if (descriptions != null)
            {
                foreach (var description in descriptions)
                {
                    // The first entry is always taken, and each later one replaces the pick only
                    // when matcher(current pick, candidate) is true. Example for newest with days
                    // 3, 7, 5: the pick is 3, then 7, and 5 does not replace it, so 7 is returned.
                    if (descriptionBackup == null
                        || (descriptionBackup != null && matcher(descriptionBackup, description)))
                    {
                        descriptionBackup = description;
                    }
                }
            }

            return descriptionBackup;
        }

        /// <summary>
        /// Gets the descriptions
        /// </summary>
        /// <param name="location">Backup's location</param>
        /// <returns>descriptions's collection</returns>
        internal IEnumerable<PackageFileInfo> GetDescriptions(BackupLocation location)
        {
            // The result is cached on the first successful search, and the location argument is
            // ignored after that; if the search returns null, nothing is cached and the next call
            // searches again.
            if (_descriptions == null)
            {
                WorkSpaceManager workspaceProvider = new WorkSpaceManager();
                PackageFileInfoCollection backups = workspaceProvider.ResearchBackupsFrom(location, PackageFilter);
                if (backups != null)
                {
                    _descriptions = backups.NotFilteredPackages;
                }
            }

            return _descriptions;
        }

        /// <summary>
        /// Sets the descriptions
        /// </summary>
        /// <param name="backups">Backup's collection</param>
        internal void SetDescriptions(IEnumerable<PackageFileInfo> backups)
        {
            // Overrides the cache, so the next rotation works on this list without any search.
            _descriptions = backups;
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Gets and sets the PackageFilter
        /// </summary>
        public Lanlavik.Data.Package.PackageFilter PackageFilter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the number of backups to keep
        /// </summary>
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

        private int _numberOfBackupsToKeep;
        private IEnumerable<PackageFileInfo> _descriptions;

        #endregion
    }
}
