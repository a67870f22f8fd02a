/*
 * Compares domain locations by physical database. Two locations are equal when DataSource and
 * DataBaseName both match under ordinal string equality, whatever their Id or Name.
 */
using System.Collections.Generic;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Domain
{
    internal class DomainLocationByDatabaseComparer : IEqualityComparer<DomainLocation>
    {
        #region IEqualityComparer<DomainInfo> Members

		public bool Equals(DomainLocation x, DomainLocation y)
		{
            if (ReferenceEquals(x, y))
                return true;

            if (x == null || y == null)
                return false;

			return (x.DataSource == y.DataSource && x.DataBaseName == y.DataBaseName);
		}

		public int GetHashCode(DomainLocation location)
		{
			if (location == null)
				return 0;

            int _dataSource = (location.DataSource == null ? 0 : location.DataSource.GetHashCode());
            int _dataBaseName = (location.DataBaseName == null ? 0 : location.DataBaseName.GetHashCode());

            // Null parts hash to 0, so a location with both parts null hashes to 0, the same as a
            // null location.
            return _dataSource ^ _dataBaseName;
        }
		#endregion
	}
}
