using System;
using System.Collections.Generic;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Implementations compare the data files each database holds on the server with the database
    /// file configuration table.
    /// </summary>
    internal interface ISqlHelperCheckDataBaseSize
    {
        /// <summary>
        /// Check all server database size
        /// </summary>
        /// <returns>
        /// an enumeration of database names that contains more data files than there is in the database file
        /// configuration table and so where the server file name is NULL, an empty enumeration if everything is consistent
        /// </returns>
        IEnumerable<String> CheckAllDatabasesSizes();

        /// <summary>
        /// Check database size against current configuration
        /// </summary>
        /// <param name="baseName">base name to check</param>
        /// <returns>
        /// true if the database contains more data files than there is in the database file configuration table
        /// and so where the server file name is NULL, false if everything is consistent
        /// </returns>
        bool CheckDatabaseSize(String baseName);

        /// <summary>
        /// Check database size (can use DatasSource) against current configuration
        /// </summary>
        /// <param name="dataSource">Data source can be null or empty (default value otherwise)</param>
        /// <param name="baseName">base name to check, if it doesn't exists, returns false</param>
        /// <returns>
        /// true if the database contains more data files than there is in the database file configuration table
        /// and so where the server file name is NULL, false if everything is consistent
        /// </returns>
        bool CheckDatabaseSize(String dataSource, String baseName);
    }
}
