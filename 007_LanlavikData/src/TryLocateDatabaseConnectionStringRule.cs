using System;
using System.Collections.Generic;
using System.Linq;
using Lanlavik.Data.SqlClient;
using System.Data.SqlClient;

namespace Lanlavik.Data
{
    /// <summary>
    /// Rule to use when database is inconstitant with Connection String.
    /// This rule should be used when you can't find the Data Source associated with a database name in Connections String of current process.
    /// This rule will try to locate the data source of database in all instances of SQL Server located in machine.
    /// </summary>
    internal class TryLocateDatabaseConnectionStringRule : ConnectionStringRuleBase
    {
        private readonly string _databaseName;
        private readonly ConnectionStringRuleBase _defaultConnectionStringRule;

        /// <summary>
        /// Function to retrieve the list of data sources
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        internal Func<IEnumerable<string>> GetDataSources = new Func<IEnumerable<string>>(() => SqlHelper.GetDataSources());

        /// <summary>
        /// Create the rule class.
        /// </summary>
        /// <param name="databaseName">Name of the database to connect</param>
        /// <param name="defaultConnectionStringRule">Default connection string to use by default
        /// - Default : Machine.config or Web.config rules;</param>
        internal TryLocateDatabaseConnectionStringRule(string databaseName, ConnectionStringRuleBase defaultConnectionStringRule)
        {
            _databaseName = databaseName;
            _defaultConnectionStringRule = defaultConnectionStringRule;
        }

        /// <summary>
        /// Return connection string with right Data Source for the database name.
        /// First, it tries to return connection string given by default rule, and de replace Data Source in it with machine instance.
        /// If this return empty string then it returns directly the connection string given by default rule
        /// </summary>
        /// <param name="connectionType">connection type to used</param>
        /// <returns>connection string configured</returns>
        public override string GetConnectionString(ConnectionType connectionType)
        {
            // Without a database name, the default rule is used.
            if (!_databaseName.IsNullOrEmpty())
            {
                // The base rule supplies the credentials and options; only the data source and
                // catalog are replaced.
                string connectionString = base.GetConnectionString(connectionType);
                if (!connectionString.IsNullOrEmpty())
                {
                    //Retrieve server name and instance and integrated securitity info
                    var connexionStringBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
                    
                    //Retrieve data source
                    var dataSource = GetFallbackDataSource();

                    if (!dataSource.IsNullOrEmpty())
                    {
                        connexionStringBuilder.DataSource = dataSource;
                        connexionStringBuilder.InitialCatalog = _databaseName;

                        // Example: with the database found on exactly one instance, the result
                        // keeps the base options with that instance as Data Source and the
                        // database as Initial Catalog.
                        return connexionStringBuilder.ConnectionString;
                    }
                }
            }
            
            // Used when there is no name, no base string, or no single matching instance.
            return _defaultConnectionStringRule.GetConnectionString(connectionType);
        }

        /// <summary>
        /// Search the SQL Server instances of the machine for the database <see cref="_databaseName"/>
        /// </summary>
        /// <returns>Data source holding the database, or an empty string</returns>
        private String GetFallbackDataSource()
        {
            // Empty stays the answer when the name has a backslash or when no more than one
            // instance is listed.
            string dataSource = String.Empty;

            // check that the database name does not contain an instance name
            if (!string.IsNullOrEmpty(_databaseName) && !_databaseName.Contains(@"\"))
            {
                // Retrieve data sources name
                var sqlInstanceList = GetDataSources();

                // check if there is more thant one instance to retrieve
                if (sqlInstanceList != null && sqlInstanceList.Count() > 1)
                {
                    //For each instance name on the user computer
                    foreach (string instanceName in sqlInstanceList)
                    {
                        // Open a new scope on the machine configuration to avoid be impacted by Lanlavik POCO persistence
                        using (new ConnectionStringRuleContext(_defaultConnectionStringRule))
                        {
                            // try to locate the database name into the instance list
                            SqlHelper sqlHelper = new SqlHelper(instanceName);

                            // Check if base exist on theis instance
                            if (sqlHelper.ExistBase(_databaseName))
                            {
                                // In case there is more than one instance to found the database
                                // For security reasons no instance will be returned. User need to update is database name / instance configuration
                                if (!dataSource.IsNullOrEmpty())
                                {
                                    // Two matching instances throw instead of picking one, because
                                    // either choice could be the wrong database.
                                    throw new DuplicateDatabaseNameFoundException(@"Nom de base trouvé dans plusieurs instances SQL Server. Cette règle ne peux pas retenir un DataSource SQL de manière sûre. Supprimer la base en doublon ou désactivez cette règle.");
                                }

                                // Every instance is still checked after a match so that a
                                // duplicate is detected.
                                dataSource = instanceName;
                            }
                        }
                    }
                }
            }

            // Empty tells the caller to fall back to the default rule.
            return dataSource;
        }
    }
}
