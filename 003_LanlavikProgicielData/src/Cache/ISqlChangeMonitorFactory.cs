/*
 * Factory contract turning a SqlDependency into a cache ChangeMonitor.
 */
using System.Data.SqlClient;
using System.Runtime.Caching;

namespace Lanlavik.Progiciel.Data.Cache
{
    interface ISqlChangeMonitorFactory
    {
        ChangeMonitor CreateSqlChangeMonitor(SqlDependency dependency);
    }
}
