/*
 * Runs administrative SQL Server tasks on behalf of the rest of the program: it reads database
 * states, lists, tables, the server clock, size alerts and extended properties, runs SQL scripts
 * from files, embedded resources, strings or readers, and attaches, detaches, creates and
 * configures databases. Most members open a fresh ConnectBase of type ConnectionType.AdminIP on
 * DataSource, do one piece of work, and dispose it before returning, so no connection is shared
 * between calls. Overload families funnel into one working overload that fills in an empty base
 * name, null parameters or GetDefaultCommandTimeout(null) as defaults. Attach, detach and create
 * build a dictionary from placeholder-name fields to values and hand it to an embedded script run
 * against MasterBaseName.
 */
#define CODE_ANALYSIS

using Lanlavik.Configuration;
using Lanlavik.Diagnostics;
using Lanlavik.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Transactions;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Classe d'information sur la base de données, attachées ou non.
    /// </summary>
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        /// <summary>
        /// Reads the [state] of the named database from sys.databases through a connection to
        /// MasterBaseName, and returns -1 when the server has no such database and no matching data
        /// file exists on disk.
        /// </summary>
        public int CheckBaseState(string baseName)
        {
            int baseState = -1;
            using (ConnectBase connect = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                System.Data.SqlClient.SqlCommand sqlCommand = connect.CreateSqlCommand("SELECT [state] FROM [sys].[databases] Where [name] = @Base");
                sqlCommand.Parameters.Add(SqlParameterHelper.GetParameter("@Base", baseName));
                object obj = sqlCommand.ExecuteScalar();
                // ExecuteScalar yields null when no database has that name, and baseState then
                // stays at -1.
                if (obj != null)
                {
                    baseState = System.Convert.ToInt32(obj, CultureInfo.InvariantCulture);
                }
                // The file check runs only when the server returned no row. For example, baseName
                // "Sales" with no row but DatabaseDirectoryPath\Sales.mdf present gives 7 instead
                // of -1.
                if (baseState < 0 && ExistFile(Path.Combine(DatabaseDirectoryPath, baseName + ".mdf")))
                {
                    baseState = 7;
                }
            }
            return baseState;
        }

        /// <summary>
        /// Maps each database name to its primary file path, read from sysdatabases. The dbid &gt;
        /// 4 filter skips the four system databases. The return inside the using block disposes the
        /// connection after the dictionary is filled.
        /// </summary>
        public Dictionary<string, string> GetBases()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            using (ConnectBase connectBase = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();
                using (System.Data.SqlClient.SqlDataReader sqlDataReader = connectBase.CreateSqlCommand("SELECT [name],[filename] FROM [master].[sys].[sysdatabases] WHERE dbid > 4").ExecuteReader())
                {
                    while (sqlDataReader.Read())
                    {
                        dictionary.Add(DataReaderHelper.GetStringValue(sqlDataReader, "name"), DataReaderHelper.GetStringValue(sqlDataReader, "filename"));
                    }
                }
                return dictionary;
            }
        }

        /// <summary>
        /// Lists the tables of another database as "schema.table" strings. The query runs over the
        /// MasterBaseName connection with three-part names, joins sys.tables to sys.schemas and
        /// leaves out sysdiagrams.
        /// </summary>
        public List<string> GetTablesFromDatabase(string baseName)
        {
            List<string> list = new List<string>();
            using (ConnectBase connectBase = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();
                // The name is placed inside [ ] brackets, so each ] is doubled. For example a]b
                // becomes [a]]b], and a null name becomes empty brackets.
                string quotedBaseName = (baseName ?? string.Empty).Replace("]", "]]");
                string commandText = "SELECT s.name as schemaName, t.name as tableName FROM [" + quotedBaseName + "].[sys].[tables] t, [" + quotedBaseName + "].[sys].[schemas] s WHERE s.schema_id=t.schema_id AND t.name != 'sysdiagrams' Order by tableName";
                using (System.Data.SqlClient.SqlDataReader sqlDataReader = connectBase.CreateSqlCommand(commandText).ExecuteReader())
                {
                    while (sqlDataReader.Read())
                    {
                        // Produces entries such as "dbo.Customers". Rows are ordered by table name
                        // only, so tables of the same name in different schemas end up next to
                        // each other.
                        list.Add(string.Format(CultureInfo.CurrentCulture, "{0}.{1}", DataReaderHelper.GetStringValue(sqlDataReader, "schemaName"), DataReaderHelper.GetStringValue(sqlDataReader, "tableName")));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Reads only the static SetupParameters configuration and makes no server call. It returns
        /// true when DatabaseDirectoryPath is null or empty, or equals "default" in any letter case
        /// under the current culture.
        /// </summary>
        public static bool IsDedicatedServer
        {
            get
            {
                if (string.IsNullOrEmpty(SetupParameters.Default.Service.DatabaseDirectoryPath))
                {
                    return true;
                }
                return string.Equals(SetupParameters.Default.Service.DatabaseDirectoryPath, "default", StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Returns the clock of the SQL Server, not of the local machine, by running SELECT
        /// GETDATE() on a new admin connection.
        /// </summary>
        public DateTime DateTimeNow
        {
            get
            {
                // The connection is opened inside a scope created with
                // TransactionScopeOption.Suppress, which keeps it out of any ambient
                // System.Transactions transaction.
                using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
                {
                    using (ConnectBase connectBase = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                    {
                        connectBase.Open();
                        // GETDATE() returns a datetime, so the unboxing cast holds. Returning from
                        // inside both using blocks disposes the connection first and then the
                        // scope.
                        return (System.DateTime)connectBase.CreateSqlCommand("SELECT GETDATE()").ExecuteScalar();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the instance DataSource as the server.
        /// </summary>
        public bool CheckDatabaseSize(string baseName)
        {
            return CheckDatabaseSize(DataSource, baseName);
        }

        /// <summary>
        /// Asks the IW.GetAlerteBdD procedure in the "IW-Master" database on the given server
        /// whether a size alert exists. It returns false only when the first result row has a
        /// non-empty PB column. When there are no rows, or PB is empty, it returns true.
        /// </summary>
        public bool CheckDatabaseSize(string dataSource, string baseName)
        {
            using (ConnectBase connectBase = new ConnectBase(dataSource, "IW-Master", string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();
                using (System.Data.SqlClient.SqlCommand sqlCommand = connectBase.CreateStoredProcCommand("IW.GetAlerteBdD"))
                {
                    System.Data.SqlClient.SqlParameter sqlParameter = sqlCommand.CreateParameter();
                    // With a null or empty baseName the eBdD parameter is left off, so the
                    // procedure receives no database name.
                    if (!string.IsNullOrEmpty(baseName))
                    {
                        sqlParameter.ParameterName = "eBdD";
                        sqlParameter.Value = baseName;
                        sqlCommand.Parameters.Add(sqlParameter);
                    }
                    // eSeuil is sent only when a size-limit percentage is configured. Otherwise
                    // the procedure runs without a threshold argument.
                    if (SetupParameters.Default.Service.DatabaseSizeLimitPercentage.HasValue)
                    {
                        sqlParameter = sqlCommand.CreateParameter();
                        sqlParameter.ParameterName = "eSeuil";
                        sqlParameter.Value = SetupParameters.Default.Service.DatabaseSizeLimitPercentage.Value;
                        sqlCommand.Parameters.Add(sqlParameter);
                    }
                    using (IDataReader dataReader = sqlCommand.ExecuteReader())
                    {
                        // Only the first row is looked at. Any further rows are ignored.
                        if (dataReader.Read() && !string.IsNullOrEmpty(DataReaderHelper.GetStringValue(dataReader, "PB")))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs one CheckDatabaseSize per database returned by GetBases, each on its own
        /// connection, and collects the names that raised an alert. When every database passes, the
        /// result is an empty list.
        /// </summary>
        public IEnumerable<string> CheckAllDatabasesSizes()
        {
            ICollection<string> collection = new List<string>();
            foreach (string key in GetBases().Keys)
            {
                if (!CheckDatabaseSize(key))
                {
                    collection.Add(key);
                }
            }
            return collection;
        }

        /// <summary>
        /// Forwards to the three-argument overload with _resGetExPropKeyValuesCommands as the
        /// command source. The ProcSto variant below differs only in passing
        /// _resGetExPropKeyValuesProcStoCommands.
        /// </summary>
        public Collection<BaseExtendedProperties> SelectDataBasesFromExPropKeyValues(Func<KeyValuePair<string, string>, bool> predicate, int criteriasNumber)
        {
            return SelectDataBasesFromExPropKeyValues(_resGetExPropKeyValuesCommands, predicate, criteriasNumber);
        }

        public Collection<BaseExtendedProperties> SelectDataBasesFromExPropKeyValuesProcSto(Func<KeyValuePair<string, string>, bool> predicate, int criteriasNumber)
        {
            return SelectDataBasesFromExPropKeyValues(_resGetExPropKeyValuesProcStoCommands, predicate, criteriasNumber);
        }

        /// <summary>
        /// Uses "MSSQLServer" as the key name.
        /// </summary>
        public string GetParameter(string paramName)
        {
            return GetParameter(paramName, "MSSQLServer");
        }

        /// <summary>
        /// Loads the embedded GetParameter.sql script, substitutes both names into its text, and
        /// runs it as a scalar query on MasterBaseName. The result is null when the query returns
        /// no row or a value that is not a string.
        /// </summary>
        public string GetParameter(string paramName, string keyName)
        {
            string result = string.Empty;
            using (ConnectBase connectBase = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();
                string text = string.Empty;
                // If the resource is missing, GetManifestResourceStream returns null and the
                // StreamReader constructor throws ArgumentNullException.
                using (StreamReader streamReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Lanlavik.Data.SqlClient.Ressources.GetParameter.sql")))
                {
                    text = streamReader.ReadToEnd();
                }
                // The values are spliced into the SQL text rather than bound as parameters, so
                // single quotes are doubled: O'Brien becomes O''Brien. Every occurrence of each
                // placeholder is replaced, and null becomes an empty string.
                text = text.Replace("@SqlParameterName", (paramName ?? string.Empty).Replace("'", "''"));
                text = text.Replace("@SqlKeyName", (keyName ?? string.Empty).Replace("'", "''"));
                using (System.Data.SqlClient.SqlCommand sqlCommand = connectBase.CreateSqlCommand(string.Empty))
                {
                    sqlCommand.CommandText = text;
                    result = (sqlCommand.ExecuteScalar() as string);
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty name. Otherwise it reads name/value pairs from the
        /// IW.ftListExtendedProperty function inside the target database. When the server reports
        /// that the function cannot be found, it falls back to
        /// GetExtendedPropertiesOfCurrentDataBaseCore. Any other SqlException is traced and gives
        /// null.
        /// </summary>
        public BaseExtendedProperties GetExtendedPropertiesOfCurrentDataBase(string baseName)
        {
            if (string.IsNullOrEmpty(baseName))
            {
                return null;
            }
            BaseExtendedProperties result = null;
            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                ConnectBase connectBase = null;
                // With no DataSource the plain constructor is used. Otherwise the connection
                // string comes from GetConnectionStringWithAdminIP. Either way the using block
                // below disposes the connection.
                if (string.IsNullOrEmpty(DataSource))
                {
                    connectBase = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
                }
                else
                {
                    string connectionStringWithAdminIP = GetConnectionStringWithAdminIP(DataSource, MasterBaseName, 0);
                    connectBase = new ConnectBase(ConnectionType.AdminIP, connectionStringWithAdminIP);
                }
                using (connectBase)
                {
                    connectBase.Open();
                    // Both columns are cast to varchar(50), so longer names or values come back
                    // cut to 50 characters. The seven null arguments are passed positionally to
                    // the function.
                    using (System.Data.SqlClient.SqlCommand sqlCommand = connectBase.CreateSqlCommand("SELECT cast(name as varchar(50)), cast(value as varchar(50)) from [" + baseName.Replace("]", "]]") + "].[IW].[ftListExtendedProperty](null, null, null, null, null, null, null)"))
                    {
                        try
                        {
                            using (System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                            {
                                // The result object is created as soon as the reader opens. A
                                // database with no properties therefore yields an empty object,
                                // not null.
                                result = new BaseExtendedProperties();
                                result.DataBaseName = baseName;
                                // The FieldCount guard skips reading when the function returns
                                // fewer than two columns. The first Read is consumed here, and the
                                // do/while continues from that row.
                                if (sqlDataReader.Read() && sqlDataReader.FieldCount >= 2)
                                {
                                    do
                                    {
                                        string key;
                                        string value;
                                        // A row whose columns cannot be read as strings is stored
                                        // under an empty key with an empty value, so the loop
                                        // carries on instead of aborting.
                                        try
                                        {
                                            key = sqlDataReader.GetString(0);
                                            // A NULL value is stored as an empty string. The key
                                            // column gets no such check.
                                            value = sqlDataReader.IsDBNull(1) ? string.Empty : sqlDataReader.GetString(1);
                                        }
                                        catch (InvalidOperationException)
                                        {
                                            key = string.Empty;
                                            value = string.Empty;
                                        }
                                        catch (IndexOutOfRangeException)
                                        {
                                            key = string.Empty;
                                            value = string.Empty;
                                        }
                                        catch (InvalidCastException)
                                        {
                                            key = string.Empty;
                                            value = string.Empty;
                                        }
                                        result.ExtendedProperties.Add(key, value);
                                    }
                                    while (sqlDataReader.Read());
                                }
                            }
                            return result;
                        }
                        catch (System.Data.SqlClient.SqlException e)
                        {
                            // A missing function is treated as a database without the IW helper,
                            // and the properties are read from sys.extended_properties instead.
                            if (IsCouldNotFindStoredProcedureOrFunctionError(e))
                            {
                                return GetExtendedPropertiesOfCurrentDataBaseCore(baseName);
                            }
                            // Other SQL errors are written to Trace at Error level and reported to
                            // the caller as null.
                            Trace.Write(e, TraceLevel.Error);
                            return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same connection choice, row handling and empty-object result as the method above, but it
        /// reads the database-class rows of sys.extended_properties directly. Any SqlException
        /// gives null without tracing.
        /// </summary>
        public BaseExtendedProperties GetExtendedPropertiesOfCurrentDataBaseCore(string baseName)
        {
            if (string.IsNullOrEmpty(baseName))
            {
                return null;
            }
            BaseExtendedProperties result = null;
            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                ConnectBase connectBase = null;
                if (string.IsNullOrEmpty(DataSource))
                {
                    connectBase = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
                }
                else
                {
                    string connectionStringWithAdminIP = GetConnectionStringWithAdminIP(DataSource, MasterBaseName, 0);
                    connectBase = new ConnectBase(ConnectionType.AdminIP, connectionStringWithAdminIP);
                }
                using (connectBase)
                {
                    connectBase.Open();
                    using (System.Data.SqlClient.SqlCommand sqlCommand = connectBase.CreateSqlCommand("SELECT cast(name as varchar(50)), cast(value as varchar(50)) from [" + baseName.Replace("]", "]]") + "].sys.extended_properties where class_desc='DATABASE'"))
                    {
                        try
                        {
                            using (System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                            {
                                result = new BaseExtendedProperties();
                                result.DataBaseName = baseName;
                                if (sqlDataReader.Read() && sqlDataReader.FieldCount >= 2)
                                {
                                    do
                                    {
                                        string key;
                                        string value;
                                        try
                                        {
                                            key = sqlDataReader.GetString(0);
                                            value = sqlDataReader.IsDBNull(1) ? string.Empty : sqlDataReader.GetString(1);
                                        }
                                        catch (InvalidOperationException)
                                        {
                                            key = string.Empty;
                                            value = string.Empty;
                                        }
                                        catch (IndexOutOfRangeException)
                                        {
                                            key = string.Empty;
                                            value = string.Empty;
                                        }
                                        catch (InvalidCastException)
                                        {
                                            key = string.Empty;
                                            value = string.Empty;
                                        }
                                        result.ExtendedProperties.Add(key, value);
                                    }
                                    while (sqlDataReader.Read());
                                }
                            }
                            return result;
                        }
                        catch (System.Data.SqlClient.SqlException)
                        {
                            return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The script-file overloads pass an empty base name and/or null parameters down to the
        /// three-argument overload.
        /// </summary>
        public void ExecuteScriptFile(string scriptFile)
        {
            ExecuteScriptFile(string.Empty, scriptFile, (System.Collections.Generic.Dictionary<string, string>)null);
        }

        public void ExecuteScriptFile(string baseName, string scriptFile)
        {
            ExecuteScriptFile(baseName, scriptFile, (System.Collections.Generic.Dictionary<string, string>)null);
        }

        public void ExecuteScriptFile(string scriptFile, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptFile(string.Empty, scriptFile, scriptParameters);
        }

        /// <summary>
        /// Opens an admin connection to baseName and lets ConnectBase run the file. The timeout
        /// comes from GetDefaultCommandTimeout on the open connection, whereas the stream and
        /// resource overloads call it with null.
        /// </summary>
        public void ExecuteScriptFile(string baseName, string scriptFile, Dictionary<string, string> scriptParameters)
        {
            using (ConnectBase connectBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();
                connectBase.ExecuteScriptFile(scriptFile, scriptParameters, GetDefaultCommandTimeout(connectBase));
            }
        }

        /// <summary>
        /// Forwards with null parameters to the dictionary overload that takes a timeout.
        /// </summary>
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, Encoding resourceEncoding = null)
        {
            ExecuteScriptResource(baseName, assemblyName, resourceName, (Dictionary<string, string>)null, resourceEncoding);
        }

        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, int timeout, Encoding resourceEncoding = null)
        {
            ExecuteScriptResource(baseName, assemblyName, resourceName, (Dictionary<string, string>)null, timeout, resourceEncoding);
        }

        /// <summary>
        /// The timeout defaults to GetDefaultCommandTimeout(null).
        /// </summary>
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, Dictionary<string, string> parameters, Encoding resourceEncoding = null)
        {
            ExecuteScriptResource(baseName, assemblyName, resourceName, parameters, GetDefaultCommandTimeout(null), resourceEncoding);
        }

        /// <summary>
        /// Resolves the assembly first as a file and then by name. A relative assemblyName such as
        /// "Foo.Scripts" is first tried as a file next to the current assembly. Only when that file
        /// is not found is the original string passed to Assembly.Load. Other load errors
        /// propagate.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom")]
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, Dictionary<string, string> parameters, int timeout, Encoding resourceEncoding = null)
        {
            string text = assemblyName;
            Assembly assembly = null;
            if (!Path.IsPathRooted(text))
            {
                text = Path.Combine(Lanlavik.IO.PathUtils.GetCurrentAssemblyPath(), assemblyName);
            }
            try
            {
                assembly = Assembly.LoadFrom(text);
            }
            catch (FileNotFoundException)
            {
                assembly = Assembly.Load(assemblyName);
            }
            Stream manifestResourceStream = assembly.GetManifestResourceStream(resourceName);
            // A resource name that is not in the assembly's manifest raises
            // ResourceNotFoundException with a French message naming both the resource and the
            // assembly.
            if (manifestResourceStream == null)
            {
                throw new ResourceNotFoundException(string.Format(CultureInfo.CurrentCulture, "La ressource {0} n'a pas été trouvée dans l'assembly {1}", resourceName, assemblyName));
            }
            // With no encoding, StreamReader uses its default, which is UTF-8 with byte-order-mark
            // detection. Disposing the reader also closes the manifest stream.
            using (StreamReader readerStream = (resourceEncoding == null) ? new StreamReader(manifestResourceStream) : new StreamReader(manifestResourceStream, resourceEncoding))
            {
                ExecuteScriptStream(readerStream, baseName, parameters, timeout);
            }
        }

        /// <summary>
        /// SqlParameter twin of the dictionary overload, with the default timeout.
        /// </summary>
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, System.Data.SqlClient.SqlParameter[] parameters, Encoding resourceEncoding = null)
        {
            ExecuteScriptResource(baseName, assemblyName, resourceName, parameters, GetDefaultCommandTimeout(null), resourceEncoding);
        }

        /// <summary>
        /// Same assembly and resource resolution as the dictionary overload above. The only
        /// difference is that the parameters go on to ConnectBase as SqlParameter objects.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom")]
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, System.Data.SqlClient.SqlParameter[] parameters, int timeout, Encoding resourceEncoding = null)
        {
            string text = assemblyName;
            Assembly assembly = null;
            if (!Path.IsPathRooted(text))
            {
                text = Path.Combine(Lanlavik.IO.PathUtils.GetCurrentAssemblyPath(), assemblyName);
            }
            try
            {
                assembly = Assembly.LoadFrom(text);
            }
            catch (FileNotFoundException)
            {
                assembly = Assembly.Load(assemblyName);
            }
            Stream manifestResourceStream = assembly.GetManifestResourceStream(resourceName);
            if (manifestResourceStream == null)
            {
                throw new ResourceNotFoundException(string.Format(CultureInfo.CurrentCulture, "La ressource {0} n'a pas été trouvée dans l'assembly {1}", resourceName, assemblyName));
            }
            using (StreamReader readerStream = (resourceEncoding == null) ? new StreamReader(manifestResourceStream) : new StreamReader(manifestResourceStream, resourceEncoding))
            {
                ExecuteScriptStream(readerStream, baseName, parameters, timeout);
            }
        }

        /// <summary>
        /// Every overload that takes a string ends in the four-argument one, filling in an empty
        /// base name, null parameters or GetDefaultCommandTimeout(null) where they are missing.
        /// </summary>
        public void ExecuteScriptStream(string scriptStream)
        {
            ExecuteScriptStream(scriptStream, string.Empty, (System.Collections.Generic.Dictionary<string, string>)null);
        }

        public void ExecuteScriptStream(string scriptStream, int timeout)
        {
            ExecuteScriptStream(scriptStream, string.Empty, timeout);
        }

        public void ExecuteScriptStream(string scriptStream, string baseName)
        {
            ExecuteScriptStream(scriptStream, baseName, GetDefaultCommandTimeout(null));
        }

        public void ExecuteScriptStream(string scriptStream, string baseName, int timeout)
        {
            ExecuteScriptStream(scriptStream, baseName, (System.Collections.Generic.Dictionary<string, string>)null, timeout);
        }

        public void ExecuteScriptStream(string scriptStream, string baseName, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(scriptStream, baseName, scriptParameters, GetDefaultCommandTimeout(null));
        }

        /// <summary>
        /// Opens an admin connection to baseName, and ConnectBase runs the script with the given
        /// parameters and timeout.
        /// </summary>
        public void ExecuteScriptStream(string scriptStream, string baseName, Dictionary<string, string> scriptParameters, int timeout)
        {
            using (ConnectBase connectBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();
                connectBase.ExecuteScriptStream(scriptStream, scriptParameters, timeout);
            }
        }

        public void ExecuteScriptStream(string scriptStream, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(scriptStream, string.Empty, scriptParameters);
        }

        /// <summary>
        /// The StreamReader overloads do not dispose the reader. The caller that created it owns
        /// it, as the resource methods do with their using blocks.
        /// </summary>
        public void ExecuteScriptStream(StreamReader readerStream)
        {
            ExecuteScriptStream(readerStream, GetDefaultCommandTimeout(null));
        }

        public void ExecuteScriptStream(StreamReader readerStream, int timeout)
        {
            ExecuteScriptStream(readerStream, string.Empty, timeout);
        }

        public void ExecuteScriptStream(StreamReader readerStream, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(readerStream, string.Empty, scriptParameters);
        }

        public void ExecuteScriptStream(StreamReader readerStream, string baseName)
        {
            ExecuteScriptStream(readerStream, baseName, GetDefaultCommandTimeout(null));
        }

        /// <summary>
        /// Runs with null script parameters on a connection to baseName.
        /// </summary>
        public void ExecuteScriptStream(StreamReader readerStream, string baseName, int timeout)
        {
            using (ConnectBase connectBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();
                connectBase.ExecuteScriptStream(readerStream, (Dictionary<string, string>)null, timeout);
            }
        }

        public void ExecuteScriptStream(StreamReader readerStream, string baseName, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(readerStream, baseName, scriptParameters, GetDefaultCommandTimeout(null));
        }

        /// <summary>
        /// The dictionary form is handed to ConnectBase unchanged.
        /// </summary>
        public void ExecuteScriptStream(StreamReader readerStream, string baseName, Dictionary<string, string> scriptParameters, int timeout)
        {
            using (ConnectBase connectBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();
                connectBase.ExecuteScriptStream(readerStream, scriptParameters, timeout);
            }
        }

        public void ExecuteScriptStream(StreamReader readerStream, string baseName, System.Data.SqlClient.SqlParameter[] scriptParameters)
        {
            ExecuteScriptStream(readerStream, baseName, scriptParameters, GetDefaultCommandTimeout(null));
        }

        /// <summary>
        /// The SqlParameter form goes to the matching ConnectBase overload.
        /// </summary>
        public void ExecuteScriptStream(StreamReader readerStream, string baseName, System.Data.SqlClient.SqlParameter[] scriptParameters, int timeout)
        {
            using (ConnectBase connectBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();
                connectBase.ExecuteScriptStream(readerStream, scriptParameters, timeout);
            }
        }

        /// <summary>
        /// Reads a script embedded in this assembly by its full manifest name. The argument order
        /// (resourceName, baseName) is the reverse of the public overloads, which take baseName
        /// first and also need an assembly name. A missing resource makes the StreamReader
        /// constructor throw ArgumentNullException.
        /// </summary>
        internal void ExecuteScriptResource(string resourceName, string baseName, Dictionary<string, string> parameters)
        {
            using (StreamReader readerStream = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
            {
                ExecuteScriptStream(readerStream, baseName, parameters);
            }
        }

        /// <summary>
        /// Same as above, with SqlParameter values.
        /// </summary>
        internal void ExecuteScriptResource(string resourceName, string baseName, System.Data.SqlClient.SqlParameter[] parameters)
        {
            using (StreamReader readerStream = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
            {
                ExecuteScriptStream(readerStream, baseName, parameters);
            }
        }

        /// <summary>
        /// Same as above, without parameters and with the default timeout.
        /// </summary>
        internal void ExecuteScriptResource(string resourceName, string baseName)
        {
            using (StreamReader readerStream = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
            {
                ExecuteScriptStream(readerStream, baseName);
            }
        }

        /// <summary>
        /// The log name defaults to the physical name plus "_log": "Sales" gives "Sales_log".
        /// </summary>
        public void AttachBase(string logicalBaseName, string physicalBaseName, string basePath)
        {
            AttachBase(logicalBaseName, physicalBaseName, basePath, physicalBaseName + "_log");
        }

        /// <summary>
        /// Data and log share one directory, and there are no secondary files.
        /// </summary>
        public void AttachBase(string logicalBaseName, string physicalBaseName, string basePath, string logBaseName)
        {
            AttachBase(logicalBaseName, physicalBaseName, basePath, basePath, logBaseName, null);
        }

        /// <summary>
        /// Attaches with the existing log, without rebuilding it.
        /// </summary>
        public void AttachBase(string logicalBaseName, string physicalBaseName, string baseDataPath, string baseLogPath, string logBaseName, IDictionary<string, string> ndfFiles)
        {
            AttachBase(logicalBaseName, physicalBaseName, baseDataPath, baseLogPath, logBaseName, ndfFiles, false);
        }

        public void AttachBase(string logicalBaseName, string physicalBaseName, string baseDataPath, string baseLogPath, string logBaseName, IDictionary<string, string> ndfFiles, bool rebuildLog)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add(_paramNameBaseName, logicalBaseName);
            dictionary.Add(_paramNameFileBaseName, physicalBaseName);
            dictionary.Add(_paramNameFileLogName, logBaseName);
            // bool.ToString produces "True" or "False".
            dictionary.Add(_paramAttachRebuildLog, rebuildLog.ToString());
            // A trailing separator is ensured because later paths are built from this directory,
            // for example C:\Data becomes C:\Data\.
            if (!baseDataPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseDataPath += Path.DirectorySeparatorChar;
            }
            // The path ends up inside an N'...' T-SQL literal, so quotes are doubled: D:\O'Neil\
            // becomes D:\O''Neil\.
            if (!string.IsNullOrEmpty(baseDataPath) && baseDataPath.Contains("'"))
            {
                baseDataPath = baseDataPath.Replace("'", "''");
            }
            dictionary.Add(_paramNameBasePath, baseDataPath);
            // An empty log path falls back to the data path, which by then already has its
            // separator and doubled quotes.
            if (!string.IsNullOrEmpty(baseLogPath))
            {
                if (!baseLogPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    baseLogPath += Path.DirectorySeparatorChar;
                }
                if (baseLogPath.Contains("'"))
                {
                    baseLogPath = baseLogPath.Replace("'", "''");
                }
            }
            else
            {
                baseLogPath = baseDataPath;
            }
            dictionary.Add(_paramNameLogPath, baseLogPath);
            // The file list recorded for the primary .mdf is used further down to find log files
            // to delete and to match secondary files by logical name.
            IEnumerable<DatabaseFile> filesFromDatabaseFile = GetFilesFromDatabaseFile(Path.Combine(baseDataPath, string.Format(CultureInfo.InvariantCulture, "{0}.mdf", physicalBaseName)));
            StringBuilder stringBuilder = new StringBuilder();
            // The primary data file is always the first entry, for example (FILENAME =
            // N'D:\Data\Sales.mdf').
            stringBuilder.Append(" (FILENAME = N'").Append(Path.Combine(baseDataPath, string.Format(CultureInfo.InvariantCulture, "{0}.mdf", physicalBaseName))).Append("')");
            // Without a rebuild, the log entry is directory + log name + ".ldf", for example
            // D:\Logs\Sales_log.ldf. With a rebuild, no log entry is added, and every listed file
            // ending in .ldf, in any case, is deleted first.
            if (!rebuildLog)
            {
                stringBuilder.Append(", (FILENAME = N'").Append(Path.Combine(baseLogPath, logBaseName)).Append(".ldf')");
            }
            else
            {
                foreach (DatabaseFile item in filesFromDatabaseFile)
                {
                    if (item.PhysicalName.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase))
                    {
                        DeleteFile(item.PhysicalName);
                    }
                }
            }
            // Each key is a logical file name, matched case-insensitively, and each value is a
            // target directory. The file keeps its own name: {"Archive": "E:\Ndf"} with
            // F:\Old\Sales_2.ndf gives E:\Ndf\Sales_2.ndf. Keys with no matching file are skipped.
            if (ndfFiles != null)
            {
                foreach (KeyValuePair<string, string> ndfFile in ndfFiles)
                {
                    DatabaseFile databaseFile = filesFromDatabaseFile.FirstOrDefault((DatabaseFile f) => string.Equals(f.LogicalName, ndfFile.Key, StringComparison.OrdinalIgnoreCase));
                    if (databaseFile != null)
                    {
                        string text = ndfFile.Value;
                        if (!string.IsNullOrEmpty(text) && text.Contains("'"))
                        {
                            text = text.Replace("'", "''");
                        }
                        stringBuilder.Append(",\t\t(FILENAME = N'").Append(Path.Combine(text, Path.GetFileName(databaseFile.PhysicalName))).Append("')");
                    }
                }
            }
            stringBuilder.AppendLine();
            dictionary.Add("@ListeAttachFiles", stringBuilder.ToString());
            // Runs the embedded attach script against MasterBaseName.
            ExecuteScriptResource(_resAttachCommands, MasterBaseName, dictionary);
        }

        /// <summary>
        /// Déconnexion d'une base de données.
        /// </summary>
        /// <param name="baseName">Nom de la base à déconnecter.</param>
        /// <param name="dropConnections">Tuer les connexions aux base de données.</param>
        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails")]
        public void DetachDataBase(string baseName, bool dropConnections)
        {
            // The connection pools for this base are cleared before the detach script runs.
            ClearConnectionPools(baseName);
            try
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add(_paramNameBaseName, baseName);
                // The script receives the drop flag as "1" or "0".
                dictionary.Add(_paramDropConnection, dropConnections ? "1" : "0");
                ExecuteScriptResource(_resDetachCommands, MasterBaseName, dictionary);
                // After a successful detach, IW.PSCacheDbListUpdate runs on IW-Master. It is
                // skipped when ConnectBase exposes no connection or no data source.
                using (ConnectBase connectBase = new ConnectBase(DataSource, "IW-Master", string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    if (connectBase.CurrentConnection != null && !string.IsNullOrEmpty(connectBase.CurrentConnection.DataSource))
                    {
                        connectBase.Open();
                        using (System.Data.SqlClient.SqlCommand sqlCommand = connectBase.CreateStoredProcCommand("IW.PSCacheDbListUpdate"))
                        {
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure, when connections were to be dropped, SetMultiUserDataBase is
                // called for the base before the exception is rethrown.
                if (dropConnections)
                {
                    SetMultiUserDataBase(null, baseName);
                }
                throw ex;
            }
        }

        /// <summary>
        /// Déconnexion d'une base de données.
        /// </summary>
        /// <param name="baseName">Le nom de la base à déconnecter.</param>
        public void DetachDataBase(string baseName)
        {
            // Detaches without dropping existing connections.
            DetachDataBase(baseName, false);
        }

        /// <summary>
        /// Same work as CreateCheckpoint.
        /// </summary>
        public void CreateCheckpointForExpressEdition(string baseName)
        {
            CreateCheckpoint(baseName);
        }

        /// <summary>
        /// Runs IW.DatabaseCheckpoint on IW-Master. With a null or empty name, eDatabases is left
        /// off. With no data source, nothing runs and no error is raised.
        /// </summary>
        public void CreateCheckpoint(string baseName)
        {
            using (ConnectBase connectBase = new ConnectBase(DataSource, "IW-Master", string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                if (connectBase.CurrentConnection != null && !string.IsNullOrEmpty(connectBase.CurrentConnection.DataSource))
                {
                    connectBase.Open();
                    using (System.Data.SqlClient.SqlCommand sqlCommand = connectBase.CreateStoredProcCommand("IW.DatabaseCheckpoint"))
                    {
                        if (!string.IsNullOrEmpty(baseName))
                        {
                            sqlCommand.Parameters.Add(new System.Data.SqlClient.SqlParameter("eDatabases", baseName));
                        }
                        sqlCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// The log path comes from GetLdfFile on the data path, and the language defaults to "FR".
        /// All CreateBase overloads end in the five-argument one.
        /// </summary>
        public void CreateBase(string baseName, string baseFilePath)
        {
            CreateBase(baseName, baseFilePath, GetLdfFile(baseFilePath), "FR");
        }

        /// <summary>
        /// Goes through the overload that adds "FR" as the language.
        /// </summary>
        public void CreateBase(string baseName, string baseFilePath, int baseSize)
        {
            CreateBase(baseName, baseFilePath, GetLdfFile(baseFilePath), baseSize);
        }

        /// <summary>
        /// Goes through the overload that adds 20 as the size.
        /// </summary>
        public void CreateBase(string baseName, string baseFilePath, string baseLang)
        {
            CreateBase(baseName, baseFilePath, GetLdfFile(baseFilePath), baseLang);
        }

        /// <summary>
        /// Création d'une base de données vide
        /// </summary>
        /// <param name="baseName">Nom de la base.</param>
        /// <param name="baseFilePath">Chemin d'accès des données de la base.</param>
        /// <param name="baseLogPath">Chemin d'accès des logs de la base.</param>
        /// <param name="baseSize">Taille de la base en mo.</param>
        /// <param name="baseLang">Langue de la base.</param>
        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails")]
        public void CreateBase(string baseName, string baseFilePath, string baseLogPath, int baseSize, string baseLang)
        {
            // Fills the placeholders of the embedded create script. The size is formatted with the
            // invariant culture, so 20 is always written as "20".
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(_paramNameBaseName, baseName);
            parameters.Add(_paramNameBasePath, baseFilePath);
            parameters.Add(_paramNameLogPath, baseLogPath);
            parameters.Add(_paramNameBaseSize, baseSize.ToString(CultureInfo.InvariantCulture));
            parameters.Add(_paramNameBaseLand, baseLang);
            try
            {
                ExecuteScriptResource(_resCreateCommands, MasterBaseName, parameters);
            }
            catch (SqlException se)
            {
                // A SqlException with State 128 is swallowed, and any other state is rethrown.
                // Exceptions that are not SqlException propagate unchanged.
                if (se.State != 128)
                {
                    throw se;
                }
            }
        }

        /// <summary>
        /// Derives the log path with GetLdfFile.
        /// </summary>
        public void CreateBase(string baseName, string baseFilePath, int baseSize, string baseLang)
        {
            CreateBase(baseName, baseFilePath, GetLdfFile(baseFilePath), baseSize, baseLang);
        }

        /// <summary>
        /// The language defaults to "FR".
        /// </summary>
        public void CreateBase(string baseName, string baseFilePath, string baseLogPath, int baseSize)
        {
            CreateBase(baseName, baseFilePath, baseLogPath, baseSize, "FR");
        }

        /// <summary>
        /// The size defaults to 20, in megabytes per the documented baseSize parameter.
        /// </summary>
        public void CreateBase(string baseName, string baseFilePath, string baseLogPath, string baseLang)
        {
            CreateBase(baseName, baseFilePath, baseLogPath, 20, baseLang);
        }

        /// <summary>
        /// Passage de la base en mode OnRCSI.
        /// </summary>
        /// <param name="baseName">Nom de la base à passer en mode OnRCSI.</param>
        public void SetRcsiOn(string baseName)
        {
            // baseName is checked with Requires.NotNull before [IW].[PSSetRCSI] runs on IW-Master
            // with the eDataBaseName parameter.
            Requires.NotNull(baseName, "baseName");
            System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[1]
            {
                SqlParameterHelper.GetParameter("eDataBaseName", baseName)
            };
            ExecuteStoredProcedure("IW-Master", "[IW].[PSSetRCSI]", parameters);
        }

        /// <summary>
        /// Passage de la base en mode fixed growth.
        /// </summary>
        /// <param name="baseName">Nom de la base à passer en mode fixed growth.</param>
        public void SetFixedGrowth(string baseName)
        {
            // Unlike SetRcsiOn, there is no null check here. The parameter is named databaseName,
            // and [IW].[SetFixedGrowth] runs on IW-Master.
            System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[1]
            {
                SqlParameterHelper.GetParameter("databaseName", baseName)
            };
            ExecuteStoredProcedure("IW-Master", "[IW].[SetFixedGrowth]", parameters);
        }

        public void RenameBase(string baseName, string newLogicalBaseName, string newPhysicalBaseName)
        {
            // Forwards to the four-argument overload with false.
            RenameBase(baseName, newLogicalBaseName, newPhysicalBaseName, false);
        }
    }
}
