/*
 * Orders SqlServerInstance objects by their Version, delegating to VersionHelper.CompareTo with 2
 * as its third argument. A null instance on either side throws ArgumentNullException instead of
 * being sorted.
 */
using System;
using System.Collections.Generic;

namespace Lanlavik.Progiciel.Startup
{
    public class SqlServerInstanceComparison : IComparer<SqlServerInstance>
    {
        public int Compare(SqlServerInstance x, SqlServerInstance y)
        {
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }

            if (y == null)
            {
                throw new ArgumentNullException("y");
            }

            return VersionHelper.CompareTo(x.Version, y.Version, 2);
        }
    }
}
