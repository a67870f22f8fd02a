/*
 * Holds a list of backup locations, with helpers that return the matches by kind, by file path or
 * by web location type. Every lookup goes through GetLocations, which copies the matches into a
 * new collection, so changing a result does not change the source list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lanlavik.Text;

namespace Lanlavik.Data.Backup
{
	public class BackupLocationCollection : Collection<BackupLocation>
	{
		#region Constructeurs et destructeur

		public BackupLocationCollection()
		{
		}

		/// <summary>
		/// Copies each item into the new collection; a null sequence gives an empty collection.
		/// </summary>
		public BackupLocationCollection(IEnumerable<BackupLocation> locations)
			: this()
		{
			if (locations != null)
			{
				foreach (BackupLocation location in locations)
				{
					Add(location);
				}
			}
		}

		/// <summary>
		/// Wraps the given list instead of copying it, so later changes to either one show in both.
		/// </summary>
		public BackupLocationCollection(IList<BackupLocation> locations)
			: base(locations)
		{
		}

		#endregion

		#region Méthodes

		public BackupLocationCollection GetLocations(Func<BackupLocation, bool> matcher)
		{
			return new BackupLocationCollection(this.Where(location => matcher(location)));
		}

		public BackupLocationCollection GetLocations(BackupLocationKind locationKind)
		{
			return GetLocations(location => location.LocationKind == locationKind);
		}

		public BackupLocationCollection GetLocationsForPath(string path)
		{
			// Only Local and Server entries are cast to the path description. The comparison is
			// ordinal and case-sensitive, so 'C:\Data' does not match 'c:\data'.
			return GetLocations(location => (location.LocationKind == BackupLocationKind.Local || location.LocationKind == BackupLocationKind.Server) &&
											   string.Equals(((BackupLocationDescriptionPath)location.LocationDescription).Path, path, StringComparison.Ordinal));
		}

		public BackupLocationCollection GetLocationsForWebLocation(WebLocationType webLocation)
		{
			return GetLocations(location => location.LocationKind == BackupLocationKind.Web &&
											((BackupLocationDescriptionWeb)location.LocationDescription).WebLocationType == webLocation);
		}

		#endregion
	}
}
