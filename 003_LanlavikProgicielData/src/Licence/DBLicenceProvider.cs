/*
 * Reads and writes rows of the [IP].[Licence] table, where a row is found by application name,
 * domain id and client id, over admin connections. Installing runs in a fixed order:
 * InstallLicence parses the stream, UpdateLicenceIds fills in licence ids on existing rows and
 * decides which client id path to take, one of the client id updates runs, and the install script
 * finally stores the stream. Other methods return the stored licence bytes and used volumes, keep
 * a last use date encoded as a GUID string in the CLSID column, clear the Updated flag, store used
 * volumes and read a licence id. Multi-statement SQL is loaded from resources embedded in this
 * assembly. Most methods catch SqlException and SqlHelperException and report them as violations
 * in a BusinessResult instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Transactions;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.SqlClient;
using Lanlavik.Diagnostics;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.Data.Licence;
using Lanlavik.Security;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// Class with static methods allowing manipulation of licences present on a given data base
    /// </summary>
    public static class DBLicenceProvider
    {
        /// <summary>
        /// Dynamic command for licence installation
        /// </summary>
        private const string _resInstallLicenceCommands = "Lanlavik.Progiciel.Data.Licence.Ressources.InstallLicence.sql";

        /// <summary>
        /// Dynamic command to update used volumes
        /// </summary>
        private const string _resSetUsedVolumesCommands = "Lanlavik.Progiciel.Data.Licence.Ressources.SetUsedVolumes.sql";
        
        /// <summary>
        /// Dynamic command to check in existing licence in target domain
        /// </summary>
        private const string _resGetOtherLicencesInDomainCommands = "Lanlavik.Progiciel.Data.Licence.Ressources.GetOtherLicencesInDomain.sql";

        /// <summary>
        /// Dynamic command for update clientId id
        /// </summary>
        private const string _resChangeClientIdCommands = "Lanlavik.Progiciel.Data.Licence.Ressources.ChangeClientId.sql";

        /// <summary>
        /// Dynamic command for update clientId id for old licence
        /// </summary>
        private const string _resOldChangeClientIdCommands = "Lanlavik.Progiciel.Data.Licence.Ressources.OldChangeClientId.sql";

        /// <summary>
        /// Dynamic command for selecting licences without licenceId
        /// </summary>
        private const string _resLicencesWithoutLicenceId = "Lanlavik.Progiciel.Data.Licence.Ressources.LicencesWithoutLicenceId.sql";

        /// <summary>
        /// Dynamic command for Setting licenceId
        /// </summary>
        private const string _resSetLicenceId = "Lanlavik.Progiciel.Data.Licence.Ressources.SetLicenceId.sql";

        /// <summary>
        /// Dynamic command for getting client ids for a domain associated with a licence
        /// </summary>
        private const string _resGetDomainLicenceClientIds = "Lanlavik.Progiciel.Data.Licence.Ressources.GetDomainLicenceClientIds.sql";

        /// <summary>
        /// Return the list of applications present for a given domain
        /// </summary>
        /// <param name="dataSource">domain server address</param>
        /// <param name="baseName">database name</param>
        /// <param name="domainId">domain Id</param>
        /// <param name="clientId">client Id</param>
        /// <param name="br">result of the operation</param>
        /// <returns>List of applications for this domain</returns>
        public static IEnumerable<string> GetApplicationNamesForDomainOfBase(string dataSource, string baseName,
                                                                             int domainId, string clientId, out BusinessResult br)
        {
            // Rows are added here as they are read, and this list is returned even when a SQL
            // error stops the read part way, so callers must check br before trusting a short or
            // empty list.
            List<string> result = new List<string>();

            br = new BusinessResult();
            // Connects to the server and database the caller names instead of the default admin
            // connection; the two further string arguments are passed as string.Empty.
            using (Connect connection = new Connect(dataSource, baseName, string.Empty, string.Empty, ConnectionType.Admin))
            {
                // This outer try catches SqlHelperException from anywhere in the block, command
                // creation included, while the inner try only covers running the reader.
                try
                {
                    using (ExtendedSqlCommand cmd = new ExtendedSqlCommand(connection))
                    {
                        // Filters on both domain and client, so a licence installed for the same
                        // domain under another client id is not listed; each matching row adds one
                        // entry and duplicates are kept.
                        cmd.CommandText = "SELECT ApplicationName FROM [IP].[Licence] WHERE DomainId = @DOMAINID AND ClientId = @CLIENTID";

                        // These names match the @DOMAINID and @CLIENTID placeholders in the
                        // command text.
                        cmd.SetParam("DOMAINID", domainId);
                        cmd.SetParam("CLIENTID", clientId);

                        try
                        {
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Reads the column by name, so the column order of the SELECT
                                    // does not matter here.
                                    result.Add(DataReaderHelper.GetStringValue(reader, "ApplicationName"));
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            // Analyze receives br, which is what the caller inspects; the returned
                            // handler is not read further in this method.
                            SqlExceptionHandler toto = SqlExceptionHandler.Analyze(e, br);
                        }
                    }
                }
                catch (SqlHelperException shex)
                {
                    // The `as` cast yields null when the inner exception is not a SqlException,
                    // and that null is what Analyze then receives.
                    SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                }
            }

            // Holds every row read before any error; an empty list can mean either no licences or
            // a failure recorded in br.
            return result;
        }

        /// <summary>
        /// Return list of existing ClientId for this domain
        /// </summary>
        /// <param name="dataSource">domain server address</param>
        /// <param name="baseName">database name</param>
        /// <param name="domainId">domain Id</param>
        /// <param name="br">Return the result of the operation</param>
        /// <returns>The list of ClientId</returns>
        public static IEnumerable<string> GetClientIdsForDomainOfBase(string dataSource, string baseName, int domainId, out BusinessResult br)
        {
            // Same read pattern as GetApplicationNamesForDomainOfBase: the rows read so far are
            // returned even after a SQL error.
            List<string> result = new List<string>();

            br = new BusinessResult();
            using (Connect connection = new Connect(dataSource, baseName, string.Empty, string.Empty, ConnectionType.Admin))
            {
                try
                {
                    using (ExtendedSqlCommand cmd = new ExtendedSqlCommand(connection))
                    {
                        // There is no application or client filter, so this returns one entry per
                        // licence row in the domain, and a client id licensed for several
                        // applications appears once per row.
                        cmd.CommandText = "SELECT ClientId FROM [IP].[Licence] WHERE DomainId = @DOMAINID";

                        cmd.SetParam("DOMAINID", domainId);

                        try
                        {
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Read by column name; each row contributes exactly one client
                                    // id string.
                                    result.Add(DataReaderHelper.GetStringValue(reader, "ClientId"));
                                }
                            }
                        }
                        catch (SqlException e)
                        {
                            // br collects the violations for the caller; the returned handler is
                            // not read further.
                            SqlExceptionHandler toto = SqlExceptionHandler.Analyze(e, br);
                        }
                    }
                }
                catch (SqlHelperException shex)
                {
                    // A non-SqlException inner exception reaches Analyze as null through the `as`
                    // cast.
                    SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                }
            }

            // An empty list may mean no licences in the domain or a failure recorded in br.
            return result;
        }

        /// <summary>
        /// Retrieves the licence for a given clientId and domainId
        /// </summary>
        /// <param name="clientId">identifier of the calling application</param>
        /// <param name="domainId">domain identifier</param>
        /// <param name="applicationName">name of calling application</param>
        /// <param name="dateOfLastUse">return the last date of use licence</param>
        /// <param name="systemDate">return system date</param>
        /// <param name="updated">True if licence were updated before the end user first use</param>
        /// <param name="usedVolumes">Return the used volumes</param>
        /// <param name="br">Check availability result</param>
        /// <returns>A stream containing the licence, or null if not found</returns>
        public static Stream GetLicence(string clientId, int domainId, string applicationName, out string dateOfLastUse, out DateTime systemDate, out bool updated, out byte[] usedVolumes, out BusinessResult br)
        {
            // Public entry point that always asks for used volumes, because getUsedVolumes keeps
            // its default of true.
            return GetLicenceInternal(clientId, domainId, applicationName, out dateOfLastUse, out systemDate, out updated, out usedVolumes, out br);
        }

        /// <summary>
        /// Retrieves the licence for a given clientId and domainId
        /// </summary>
        /// <param name="clientId">identifier of the calling application</param>
        /// <param name="domainId">domain identifier</param>
        /// <param name="applicationName">name of calling application</param>
        /// <param name="dateOfLastUse">return the last date of use licence</param>
        /// <param name="systemDate">return system date</param>
        /// <param name="updated">True if licence were updated before the end user first use</param>
        /// <param name="usedVolumes">Return the used volumes</param>
        /// <param name="br">Check availability result</param>
        /// <param name="getUsedVolumes">True to read the used volumes</param>
        /// <returns>A stream containing the licence, or null if not found</returns>
        internal static Stream GetLicenceInternal(string clientId, int domainId, string applicationName, out string dateOfLastUse, out DateTime systemDate, out bool updated, out byte[] usedVolumes, out BusinessResult br, bool getUsedVolumes = true)
        {
            // The out values are set up front so that every early return, including those after
            // caught SQL errors, leaves them defined.
            br = new BusinessResult();
            dateOfLastUse = null;
            updated = false;
            // systemDate is taken from SqlHelper.DateTimeNow before any query runs, so it is
            // filled in even when the licence is not found or the read fails.
            SqlHelper sqlHelper = new SqlHelper();
            systemDate = sqlHelper.DateTimeNow;
            // The Suppress option runs the read outside any ambient transaction the caller holds,
            // so this query is not enlisted in it.
            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                // Uses the default admin connection rather than an explicit server and database.
                using (Connect connection = new Connect(ConnectionType.Admin))
                {
                    try
                    {
                        connection.Open();
                        string SQL;
                        // COL_LENGTH returns NULL when IP.Licence has no ExtendedInfos column. In
                        // that case the fourth column is a NULL literal, so reader[3] is DBNull
                        // and usedVolumes ends up null. Going through sp_executesql means the
                        // statement that names ExtendedInfos is only compiled when the column
                        // exists. The parameters are forwarded to the inner statement by name.
                        if (getUsedVolumes)
                        {
                            SQL = @"DECLARE @sqlCommand nvarchar(1000)
                                        If COL_LENGTH('IP.Licence', 'ExtendedInfos') IS NULL
                                        Begin
                                            SET @sqlCommand = N'Select Infos, CLSID, Updated, NULL from [IP].[Licence] 
                                                where ApplicationName = @ApplicationName 
                                                and ClientId = @ClientId and DomainId = @DomainId'
                                        End
                                        Else
                                        Begin
                                            SET @sqlCommand = N'Select Infos, CLSID, Updated, ExtendedInfos from [IP].[Licence] 
                                                where ApplicationName = @ApplicationName and ClientId = @ClientId 
                                                    and DomainId = @DomainId'
                                        End
                                        EXEC sp_executesql @sqlCommand,
                                            N'@ApplicationName nvarchar(max), @ClientId nvarchar(max), @DomainId int',
                                            @ApplicationName, @ClientId, @DomainId";
                        }
                        else
                        {
                            // In this mode the fourth column is LicenceId; the code below does not
                            // read column 3 when getUsedVolumes is false, so usedVolumes is always
                            // null on this path.
                            SQL =
                                "Select Infos, CLSID, Updated,LicenceId from [IP].[Licence] where ApplicationName = @ApplicationName and ClientId = @ClientId and DomainId = @DomainId";
                        }
                        using (SqlCommand cmd = connection.CreateSqlCommand(SQL))
                        {
                            // SqlParameter binds by name in a text command, so the order in this
                            // array does not need to follow the placeholders.
                            SqlParameter[] parameters = new[]
                                                            {
                                                                SqlParameterHelper.GetParameter("ApplicationName", applicationName),
                                                                SqlParameterHelper.GetParameter("DomainId", domainId),
                                                                SqlParameterHelper.GetParameter("ClientId", clientId)
                                                            };
                            cmd.Parameters.AddRange(parameters);
                            byte[] licenceBuffer = null;
                            byte[] usedVolumesBuffer = null;
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                // Only the first matching row is read; if several rows share
                                // application, client and domain, the others are ignored.
                                if (reader.Read())
                                {
                                    // Infos must be non-NULL on a matching row, since casting
                                    // DBNull.Value to byte[] throws InvalidCastException.
                                    licenceBuffer = (byte[])reader[0];
                                    // CLSID holds the encoded last use date as a string; the `as`
                                    // cast gives null when the column is NULL.
                                    dateOfLastUse = reader[1] as string;
                                    // A NULL Updated column is reported as false rather than being
                                    // treated as an error.
                                    if (reader[2] == DBNull.Value)
                                    {
                                        updated = false;
                                    }
                                    else
                                    {
                                        updated = (bool)reader[2];
                                    }

                                    if (getUsedVolumes)
                                    {
                                        // DBNull here covers both a NULL ExtendedInfos value and
                                        // the NULL literal selected when the column does not
                                        // exist.
                                        if (reader[3] == DBNull.Value)
                                        {
                                            usedVolumesBuffer = null;
                                        }
                                        else
                                        {
                                            usedVolumesBuffer = (byte[])reader[3];
                                        }
                                    }
                                    else
                                    {
                                        usedVolumesBuffer = null;
                                    }
                                }
                            }
                            // A null buffer here means no row matched. The violation carries the
                            // domain id and client id as message arguments; a null clientId is
                            // passed on as null.
                            if (licenceBuffer == null)
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.LicenceNotFound,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.LicenceNotFound",
                                    domainId.ToString(CultureInfo.InvariantCulture),
                                    clientId != null ? clientId.ToString(CultureInfo.InvariantCulture) : clientId);
                                // usedVolumes is assigned on every return path because it is an
                                // out parameter.
                                usedVolumes = null;
                                return null;
                            }
                            // From here on a row was found; used volumes may still be null if none
                            // were stored.
                            usedVolumes = usedVolumesBuffer;
                            MemoryStream stream;
                            // The bytes are copied into a new MemoryStream and rewound to position
                            // 0, so the caller reads from the start and owns the returned stream.
                            stream = new MemoryStream();
                            stream.Write(licenceBuffer, 0, licenceBuffer.Length);
                            stream.Seek(0, SeekOrigin.Begin);
                            return stream;
                        }
                    }
                    catch (SqlException e)
                    {
                        // After a caught error, control falls through past the usings and returns
                        // null with usedVolumes null; br holds the violations.
                        SqlExceptionHandler.Analyze(e, br);
                    }
                    catch (SqlHelperException shex)
                    {
                        // A non-SqlException inner exception reaches Analyze as null through the
                        // `as` cast.
                        SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                    }
                }
            }
            // Reached only after one of the catches above has run, since the success and not-found
            // paths both return inside the try.
            usedVolumes = null;
            return null;
        }

        /// <summary>
        /// Change ClientId (Installation with no upgrade)
        /// </summary>
        /// <param name="newLicence">the licence to install. Already validated by the caller</param>
        /// <returns>An operation result to inform when bad input (an xml file for example)</returns>
        private static BusinessResult ChangeClientId(InstalledLicence newLicence)
        {
            // A fresh result; InstallLicence merges it into its own br.
            BusinessResult br = new BusinessResult();

            // Opens its own admin connection, separate from the other install steps.
            using (Connect connection = new Connect(ConnectionType.Admin))
            {
                try
                {
                    connection.Open();
                    // Unlike the three-argument overload, no old client ids are passed; the new
                    // client and provider client ids go together with the licence id.
                    SqlParameter[] parameters = new[]
                                                    {
                                                        SqlParameterHelper.GetParameter("ApplicationName", newLicence.ApplicationName),
                                                        SqlParameterHelper.GetParameter("DomainId", newLicence.Domain.Id),
                                                        SqlParameterHelper.GetParameter("NewClientId", newLicence.ClientId),
                                                        SqlParameterHelper.GetParameter("NewProviderClientId", newLicence.ProviderClientId),
                                                        SqlParameterHelper.GetParameter("LicenceId", newLicence.LicenceId)
                                                    };
                    try
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        // The resource name must match an embedded resource exactly:
                        // GetManifestResourceStream returns null for an unknown name, and
                        // StreamReader then throws ArgumentNullException, which these catches do
                        // not handle.
                        using (StreamReader sqlReader = new StreamReader(assembly.GetManifestResourceStream(_resChangeClientIdCommands)))
                        {
                            connection.ExecuteScriptStream(sqlReader, parameters, 0);
                        }
                    }
                    catch (SqlException e)
                    {
                        // Apart from what Analyze records in br, each violation it classifies is
                        // mapped again: BadDomain becomes InstallLicenceBadDomain carrying the
                        // domain id, and any other kind becomes InstallLicenceError carrying the
                        // SQL message, so one failure can produce several entries.
                        SqlExceptionHandler sqlExceptionHandler = SqlExceptionHandler.Analyze(e, br);
                        foreach (SqlBusinessViolation bv in sqlExceptionHandler.SqlBusinessViolations)
                        {
                            if (bv.Kind == SqlExceptionKind.BadDomain)
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceBadDomain,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceBadDomain",
                                    newLicence.Domain.Id.ToString(CultureInfo.InvariantCulture));                
                            }
                            else
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceError,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceError",
                                    e.Message);                
                            }
                        }
                    }
                }
                catch (SqlHelperException shex)
                {
                    // Errors wrapped by the SQL helper are analysed but not remapped into
                    // install-specific violations.
                    SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                }
            }
            return br;
        }

        /// <summary>
        /// Client id path used when UpdateLicenceIds reports that backward compatibility is needed.
        /// It lists the other licences of the application in the domain through a resource script,
        /// parses each stored licence, and hands the first one whose LicenceId matches the new
        /// licence to the overload that takes old client ids.
        /// </summary>
        private static BusinessResult UpdateClientIdOnExistingLicence(InstalledLicence newLicence)
        {
            BusinessResult br = new BusinessResult();

            using (Connect connection = new Connect(ConnectionType.Admin))
            {
                try
                {
                    connection.Open();
                    // Only application, domain and the new client id are passed; the script uses
                    // these to choose which rows come back.
                    SqlParameter[] parameters = new[]
                                                    {
                                                        SqlParameterHelper.GetParameter("ApplicationName", newLicence.ApplicationName),
                                                        SqlParameterHelper.GetParameter("DomainId", newLicence.Domain.Id),
                                                        SqlParameterHelper.GetParameter("NewClientId", newLicence.ClientId)
                                                    };
                    try
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        using (StreamReader sqlReader = new StreamReader(assembly.GetManifestResourceStream(_resGetOtherLicencesInDomainCommands)))
                        {
                            string SQL = string.Empty;
                            if (sqlReader != null)
                            {
                                // The whole resource is read as a single command text, unlike the
                                // scripts run through ExecuteScriptStream.
                                SQL = sqlReader.ReadToEnd();
                            }
                            using (SqlCommand cmd = connection.CreateSqlCommand(SQL))
                            {
                                cmd.Parameters.AddRange(parameters);
                                using (SqlDataReader reader = cmd.ExecuteReader())
                                {
                                    // A row with a non-NULL "found" column ends the scan before
                                    // anything else in that row is looked at; rows whose column 4
                                    // is NULL are skipped.
                                    while (reader.Read())
                                    {
                                        if (reader["found"] != DBNull.Value)
                                        {
                                            break;
                                        }
                                        if (reader[4] != DBNull.Value)
                                        {
                                            // The stored bytes are wrapped in a rewound
                                            // MemoryStream so the same parser that InstallLicence
                                            // uses can read them.
                                            byte[] licenceBuffer = (byte[])reader[4];
                                            MemoryStream stream = new MemoryStream();
                                            stream.Write(licenceBuffer, 0, licenceBuffer.Length);
                                            stream.Seek(0, SeekOrigin.Begin);
                                            InstalledLicence licence = (InstalledLicence)LicenceDataContainer.GetInstalledLicenceFromStream(stream);
                                            // The match is ordinal and case-sensitive; two null
                                            // licence ids also count as equal.
                                            if (string.Equals(newLicence.LicenceId, licence.LicenceId, StringComparison.Ordinal))
                                            {
                                                // The stored licence's client id and provider client
                                                // id are passed as the old values, and the loop
                                                // stops after the first match, so at most one stored
                                                // licence is processed.
                                                ChangeClientId(newLicence, licence.ClientId, licence.ProviderClientId);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (SqlException e)
                    {
                        // Same mapping as in ChangeClientId: BadDomain becomes
                        // InstallLicenceBadDomain, and any other kind becomes InstallLicenceError
                        // with the SQL message.
                        SqlExceptionHandler sqlExceptionHandler = SqlExceptionHandler.Analyze(e, br);
                        foreach (SqlBusinessViolation bv in sqlExceptionHandler.SqlBusinessViolations)
                        {
                            if (bv.Kind == SqlExceptionKind.BadDomain)
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceBadDomain,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceBadDomain",
                                    newLicence.Domain.Id.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceError,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceError",
                                    e.Message);
                            }
                        }
                    }
                }
                catch (SqlHelperException shex)
                {
                    // Errors wrapped by the SQL helper are analysed without install-specific
                    // mapping.
                    SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                }
            }
            return br;
        }

        /// <summary>
        /// Returns the client ids that hold a licence for one application in one domain, using the
        /// GetDomainLicenceClientIds script through the data access session layer instead of
        /// Connect. The session is given result, and Value is only created when the reader reports
        /// success, so a null Value means the read failed, while an empty collection means there
        /// were no rows.
        /// </summary>
        internal static BusinessResult<Collection<string>> GetDomainLicenceClientIds(string applicationName, int domainId)
        {
            BusinessResult<Collection<string>> result = new BusinessResult<Collection<string>>();
            using (DataAccessInternalAdminSession session = new DataAccessInternalAdminSession(result))
            {
                using (DataAccessCommand command = session.CreateSqlCommand(
                    LoadSqlFromResource(_resGetDomainLicenceClientIds)))
                {
                    command.SetParam("ApplicationName", applicationName);
                    command.SetParam("DomainId", domainId);

                    // Errors from running the command are reported in reader.BusinessResult
                    // instead of being thrown here.
                    DataAccessReaderResult reader = command.ExecuteReader();

                    if (reader.BusinessResult.IsSuccess)
                    {
                        result.Value = new Collection<string>();
                        while (reader.Read())
                        {
                            // One client id per row, read by column name; duplicates are kept.
                            result.Value.Add(reader.GetStringValue("ClientId"));
                        }
                    }
                }

                // Returning inside the using still disposes the session before the caller gets the
                // result.
                return result;
            }
        }

        /// <summary>
        /// Load SQL command from resource
        /// </summary>
        /// <param name="resourceName">Embedded resource name containing SQL command</param>
        /// <returns>SQL string command</returns>
        public static string LoadSqlFromResource(string resourceName)
        {
            // The resource is looked up in the assembly that contains this class, so resourceName
            // must be the full manifest name with its namespace prefix, as in the constants above.
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (StreamReader sqlReader = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                string sqlCommand = string.Empty;
                if (sqlReader != null)
                {
                    // The whole script is returned as one string; splitting it into batches is
                    // left to whoever runs it.
                    sqlCommand = sqlReader.ReadToEnd();
                }
                return sqlCommand;
            }
        }

        /// <summary>
        /// Older client id path: runs the OldChangeClientId script with both the new and the old
        /// client and provider client ids, and no licence id. It is called from
        /// UpdateClientIdOnExistingLicence with ids read from the stored licence whose LicenceId
        /// matched.
        /// </summary>
        private static BusinessResult ChangeClientId(InstalledLicence newLicence, string oldClientId, string oldProviderClientId)
        {
            BusinessResult br = new BusinessResult();

            using (Connect connection = new Connect(ConnectionType.Admin))
            {
                try
                {
                    connection.Open();
                    // The six names must match the parameters the OldChangeClientId script
                    // expects.
                    SqlParameter[] parameters = new[]
                                                    {
                                                        SqlParameterHelper.GetParameter("ApplicationName", newLicence.ApplicationName),
                                                        SqlParameterHelper.GetParameter("DomainId", newLicence.Domain.Id),
                                                        SqlParameterHelper.GetParameter("NewClientId", newLicence.ClientId),
                                                        SqlParameterHelper.GetParameter("NewProviderClientId", newLicence.ProviderClientId),
                                                        SqlParameterHelper.GetParameter("OldClientId", oldClientId),
                                                        SqlParameterHelper.GetParameter("OldProviderClientId", oldProviderClientId)
                                                    };
                    try
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        using (StreamReader sqlReader = new StreamReader(assembly.GetManifestResourceStream(_resOldChangeClientIdCommands)))
                        {
                            // The parameters are handed to the script runner together with the
                            // reader over the embedded script.
                            connection.ExecuteScriptStream(sqlReader, parameters, 0);
                        }
                    }
                    catch (SqlException e)
                    {
                        // Same mapping as the other install steps, so callers see the same
                        // violation kinds whichever client id path ran.
                        SqlExceptionHandler sqlExceptionHandler = SqlExceptionHandler.Analyze(e, br);
                        foreach (SqlBusinessViolation bv in sqlExceptionHandler.SqlBusinessViolations)
                        {
                            if (bv.Kind == SqlExceptionKind.BadDomain)
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceBadDomain,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceBadDomain",
                                    newLicence.Domain.Id.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceError,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceError",
                                    e.Message);
                            }
                        }
                    }
                }
                catch (SqlHelperException shex)
                {
                    // Errors wrapped by the SQL helper are analysed without install-specific
                    // mapping.
                    SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                }
            }
            return br;
        }

        /// <summary>
        /// installs a licence (stores the stream in the IP database)
        /// </summary>
        /// <param name="stream">Unencoded xml stream representing the licence to install</param>
        /// <param name="br">An error message of the operation</param>
        public static void InstallLicence(Stream stream, out BusinessResult br)
        {
            // Each step's result is merged into this br, which is the only result the caller
            // receives.
            br = new BusinessResult();

            // Parsing reads from the stream and moves its position, which is why it is rewound
            // before being stored below.
            InstalledLicence newLicence = (InstalledLicence)LicenceDataContainer.GetInstalledLicenceFromStream(stream);

            bool needBackwardCompatibility;
            // Must run first: it fills in licence ids on existing rows of this application and
            // domain and decides which client id path runs next.
            BusinessResult licenceUpdate = UpdateLicenceIds(newLicence, out needBackwardCompatibility);
            br.Merge(licenceUpdate);
            // Stops before any client id change or storage when the licence id step reported an
            // error.
            if (!br.IsSuccess)
            {
                return;
            }

            // needBackwardCompatibility is true only when UpdateLicenceIds met a row whose column
            // 4 was zero; otherwise the licence-id based ChangeClientId runs.
            if (!needBackwardCompatibility)
            {
                BusinessResult changeClientIdresult = ChangeClientId(newLicence);
                br.Merge(changeClientIdresult);
            }
            else
            {
                BusinessResult changeClientIdresult = UpdateClientIdOnExistingLicence(newLicence);
                br.Merge(changeClientIdresult);
            }
            
            // The licence is stored only after the client id step has succeeded. This method opens
            // no transaction scope of its own, and each step uses its own connection.
            if (!br.IsSuccess)
            {
                return;
            }
            SqlHelper sqlHelper = new SqlHelper();
            // The install time comes from the database helper rather than the local clock.
            DateTime now = sqlHelper.DateTimeNow;
            // Rewinds after parsing so the full licence is stored; the stream must therefore be
            // seekable.
            stream.Seek(0, SeekOrigin.Begin);
            using (Connect connection = new Connect(ConnectionType.Admin))
            {
                try
                {
                    connection.Open();
                    // CLSID receives the install time, encoded by DateEncoding.EncodeDateToGuid
                    // and formatted with "B" (braces around hyphenated hex digits). This is the
                    // same format UpdateLastDateUse decodes and GetLicence returns as
                    // dateOfLastUse, so installing counts as the first use.
                    SqlParameter[] parameters = new[]
                                                    {
                                                        SqlParameterHelper.GetParameter("ApplicationName", newLicence.ApplicationName),
                                                        SqlParameterHelper.GetParameter("DomainId", newLicence.Domain.Id),
                                                        SqlParameterHelper.GetParameter("ClientId", newLicence.ClientId),
                                                        SqlParameterHelper.GetParameter("ProviderClientId", newLicence.ProviderClientId),
                                                        SqlParameterHelper.GetParameter("StreamLicence", stream),
                                                        SqlParameterHelper.GetParameter("CLSID", DateEncoding.EncodeDateToGuid(now).ToString("B")),
                                                        SqlParameterHelper.GetParameter("DomainName", newLicence.Domain.Name),
                                                        SqlParameterHelper.GetParameter("LicenceId", newLicence.LicenceId)
                                                    };
                    try
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        using (StreamReader sqlReader = new StreamReader(assembly.GetManifestResourceStream(_resInstallLicenceCommands)))
                        {
                            // The install script receives the stream itself as the StreamLicence
                            // parameter, together with the ids, the domain name and the encoded
                            // date.
                            connection.ExecuteScriptStream(sqlReader, parameters, 0);
                        }
                    }
                    catch (SqlException e)
                    {
                        // Same mapping as the earlier steps: BadDomain becomes
                        // InstallLicenceBadDomain, and any other kind becomes InstallLicenceError.
                        SqlExceptionHandler sqlExceptionHandler = SqlExceptionHandler.Analyze(e, br);
                        foreach (SqlBusinessViolation bv in sqlExceptionHandler.SqlBusinessViolations)
                        {
                            if (bv.Kind == SqlExceptionKind.BadDomain)
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceBadDomain,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceBadDomain",
                                    newLicence.Domain.Id.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceError,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceError",
                                    e.Message);
                            }
                        }
                    }
                }
                catch (SqlHelperException shex)
                {
                    // Errors wrapped by the SQL helper are analysed without install-specific
                    // mapping.
                    SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                }
            }
        }

        /// <summary>
        /// Reads the rows of the licence's application and domain through LicencesWithoutLicenceId,
        /// then writes a licence id per client id with SetLicenceId. The flag is set true and
        /// reading stops at the first row whose column 4 is zero; each other row resets it to false
        /// and, when column 3 holds a licence, queues column 1 with the parsed LicenceId. For
        /// example, rows (1, client C1, licence L1), (1, NULL licence), (0) queue {C1: L1}, return
        /// true, and still run SetLicenceId for C1.
        /// </summary>
        private static BusinessResult UpdateLicenceIds(InstalledLicence newLicence, out bool needBackwardCompatibility)
        {
            BusinessResult br = new BusinessResult();
            needBackwardCompatibility = false;

            using (Connect connection = new Connect(ConnectionType.Admin))
            {
                try
                {
                    connection.Open();
                    // update to initialize licence id for domains licences created with older versions.
                    SqlParameter[] parameters = new[]
                                                    {
                                                        SqlParameterHelper.GetParameter("ApplicationName", newLicence.ApplicationName),
                                                        SqlParameterHelper.GetParameter("DomainId", newLicence.Domain.Id)
                                                    };
                    // Keyed by client id, so there is one SetLicenceId call per client id.
                    Dictionary<string /* clientId */, string /*licenceId */> updates = new Dictionary<string, string>();
                    try
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        using (StreamReader sqlReader = new StreamReader(assembly.GetManifestResourceStream(_resLicencesWithoutLicenceId)))
                        {
                            string SQL = string.Empty;
                            if (sqlReader != null)
                            {
                                SQL = sqlReader.ReadToEnd();
                            }
                            using (SqlCommand cmd = connection.CreateSqlCommand(SQL))
                            {
                                cmd.Parameters.AddRange(parameters);
                                using (SqlDataReader reader = cmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // Column 4 must be a non-NULL int; casting DBNull.Value to
                                        // int throws InvalidCastException.
                                        if ((int)reader[4] == 0)
                                        {
                                            needBackwardCompatibility = true;
                                            break;
                                        }
                                        // Reset on every nonzero row, so the final value is true
                                        // only if the loop ended on a zero row.
                                        needBackwardCompatibility = false;
                                        if (reader[3] != DBNull.Value)
                                        {
                                            // The stored licence is parsed to obtain its
                                            // LicenceId, the value that SetLicenceId later writes.
                                            byte[] licenceBuffer = (byte[])reader[3];
                                            MemoryStream stream = new MemoryStream();
                                            stream.Write(licenceBuffer, 0, licenceBuffer.Length);
                                            stream.Seek(0, SeekOrigin.Begin);
                                            InstalledLicence licence = (InstalledLicence)LicenceDataContainer.GetInstalledLicenceFromStream(stream);
                                            // A second row with the same client id in column 1
                                            // makes Dictionary.Add throw ArgumentException, which
                                            // the SQL catches below do not handle.
                                            updates.Add((string)reader[1], licence.LicenceId);
                                        }
                                    }
                                }
                            }
                        }

                        // Runs only when at least one licence id was read, and only after the
                        // reader above has been disposed.
                        if (updates.Count > 0)
                        {
                            using (StreamReader sqlReader = new StreamReader(assembly.GetManifestResourceStream(_resSetLicenceId)))
                            {
                                string SQL = string.Empty;
                                if (sqlReader != null)
                                {
                                    SQL = sqlReader.ReadToEnd();
                                }
                                using (SqlCommand cmd = connection.CreateSqlCommand(SQL))
                                {
                                    // Application and domain stay the same for every update, so
                                    // they are added once to the shared command.
                                    SqlParameter[] commonParameters = new[]
                                                    {
                                                        SqlParameterHelper.GetParameter("ApplicationName", newLicence.ApplicationName),
                                                        SqlParameterHelper.GetParameter("DomainId", newLicence.Domain.Id)
                                                    };
                                    cmd.Parameters.AddRange(commonParameters);
                                    // The two per-row parameters are created once and only their
                                    // values change per item, so the same command is reused for
                                    // every entry.
                                    SqlParameter para1 = new SqlParameter("ClientId", SqlDbType.NVarChar);
                                    SqlParameter para2 = new SqlParameter("LicenceId", SqlDbType.NVarChar);
                                    cmd.Parameters.Add(para1);
                                    cmd.Parameters.Add(para2);
                                    foreach (KeyValuePair<string, string> item in updates)
                                    {
                                        para1.Value = item.Key;
                                        para2.Value = item.Value;
                                        // The command is executed and the reader disposed at once;
                                        // disposing it before the next run matters because a
                                        // connection without multiple active result sets allows
                                        // only one open reader.
                                        using (SqlDataReader reader = cmd.ExecuteReader())
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (SqlException e)
                    {
                        // Same mapping as the other install steps: BadDomain becomes
                        // InstallLicenceBadDomain, and any other kind becomes InstallLicenceError.
                        SqlExceptionHandler sqlExceptionHandler = SqlExceptionHandler.Analyze(e, br);
                        foreach (SqlBusinessViolation bv in sqlExceptionHandler.SqlBusinessViolations)
                        {
                            if (bv.Kind == SqlExceptionKind.BadDomain)
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceBadDomain,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceBadDomain",
                                    newLicence.Domain.Id.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.InstallLicenceError,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.InstallLicenceError",
                                    e.Message);
                            }
                        }
                    }
                }
                catch (SqlHelperException shex)
                {
                    // Errors wrapped by the SQL helper are analysed without install-specific
                    // mapping.
                    SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                }
            }
            // The caller reads needBackwardCompatibility only when this result is a success.
            return br;
        }

        /// <summary>
        /// Update the last use date of an installed licence. 
        /// If date passed in parameter is lower than the date in database,
        /// nothing is updated
        /// </summary>
        /// <param name="clientId">Identifier of the calling application</param>
        /// <param name="domainId">Domain identifier</param>
        /// <param name="applicationName">Name of calling application</param>
        /// <param name="date">Date to update</param>
        /// <param name="forceValue">Update date even if this one is lower
        /// than the date stored in database</param>
        /// <param name="br">An error message of the operation</param>
        public static void UpdateLastDateUse(string clientId, int domainId,
            string applicationName, DateTime date, bool forceValue, out BusinessResult br)
        {
            // Delegates to the overload that takes a data source and base name, passing
            // string.Empty for both.
            UpdateLastDateUse(string.Empty, string.Empty, clientId, domainId, applicationName, date, forceValue, out br);
        }

        /// <summary>
        /// Update the last use date of an installed licence. 
        /// If date passed in parameter is lower than the date in database,
        /// nothing is updated
        /// </summary>
        /// <param name="dataSource">domain server address</param>
        /// <param name="baseName">database name</param>
        /// <param name="clientId">Identifier of the calling application</param>
        /// <param name="domainId">Domain identifier</param>
        /// <param name="applicationName">Name of calling application</param>
        /// <param name="date">Date to update</param>
        /// <param name="forceValue">Update date even if this one is lower
        /// than the date stored in database</param>
        /// <param name="br">An error message of the operation</param>
        public static void UpdateLastDateUse(string dataSource, string baseName, string clientId, int domainId,
                                             string applicationName, DateTime date, bool forceValue, out BusinessResult br)
        {
            // Set before the transaction starts, so every return path leaves br assigned.
            br = new BusinessResult();

            // RequiresNew gives this update its own transaction, independent of any ambient one.
            // It commits only at scope.Complete, so every early return and every caught exception
            // rolls it back.
            using (TransactionScope scope = TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.RequiresNew))
            {
                // Connects to the server and database the caller names, with the two remaining
                // string arguments empty.
                using (Connect connection = new Connect(dataSource, baseName, string.Empty, string.Empty, ConnectionType.Admin))
                {
                    try
                    {
                        connection.Open();
                        string SQL;
                        // Without forceValue, the stored date is read first and a later stored
                        // date blocks the update; with forceValue the update runs directly.
                        if (!forceValue)
                        {
                            SQL = "Select CLSID from [IP].[Licence] where ApplicationName = @ApplicationName and ClientId = @ClientId and DomainId = @DomainId";
                            string result;
                            using (SqlCommand cmd = connection.CreateSqlCommand(SQL))
                            {
                                SqlParameter[] parameters = new[]
                                                                {
                                                                    SqlParameterHelper.GetParameter("ApplicationName", applicationName),
                                                                    SqlParameterHelper.GetParameter("DomainId", domainId),
                                                                    SqlParameterHelper.GetParameter("ClientId", clientId)
                                                                };
                                cmd.Parameters.AddRange(parameters);
                                // The `as` cast gives null both when no row matches and when CLSID
                                // is NULL, and both are reported as LicenceNotFound.
                                result = cmd.ExecuteScalar() as string;
                            }
                            if (result == null)
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.LicenceNotFound,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.LicenceNotFound",
                                    domainId.ToString(CultureInfo.InvariantCulture),
                                    clientId != null ? clientId.ToString(CultureInfo.InvariantCulture) : "<null>");
                                return;
                            }
                            // The given date is stretched to the end of its day. For example, with
                            // a stored 10 March 14:00 and a given 10 March 08:00, the limit is 10
                            // March 23:59:59, the stored date is not later, and CLSID is rewritten
                            // with the 08:00 value. A stored 11 March 00:30 is later, so
                            // UpdateLastDateUseError is raised.
                            DateTime dateWithTime = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                            // CLSID must hold a string that parses as a GUID; otherwise new Guid
                            // throws FormatException, which neither catch handles.
                            if (DateEncoding.DecodeGuidToDate(new Guid(result)) > dateWithTime)
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.UpdateLastDateUseError,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.UpdateLastDateUseError",
                                    domainId.ToString(CultureInfo.InvariantCulture),
                                    clientId.ToString(CultureInfo.InvariantCulture));
                                return;
                            }
                        }
                        // The stored value is built from date itself, not from the end-of-day
                        // limit used in the check.
                        SQL = "Update [IP].[Licence] Set CLSID = @CLSID where ApplicationName = @ApplicationName and ClientId = @ClientId and DomainId = @DomainId";

                        using (SqlCommand cmd = connection.CreateSqlCommand(SQL))
                        {
                            SqlParameter[] parameters = new[]
                                                                {
                                                                    SqlParameterHelper.GetParameter("ApplicationName", applicationName),
                                                                    SqlParameterHelper.GetParameter("DomainId", domainId),
                                                                    SqlParameterHelper.GetParameter("ClientId", clientId),
                                                                    SqlParameterHelper.GetParameter("CLSID", DateEncoding.EncodeDateToGuid(date).ToString("B"))
                                                                };
                            cmd.Parameters.AddRange(parameters);
                            // Zero rows (no licence, or a forced call with no match) and several
                            // rows both count as LicenceNotFound, and the return skips Complete,
                            // so the update is rolled back.
                            if (cmd.ExecuteNonQuery() != 1)
                            {
                                br.Violations.Add(
                                    FrameworkBusinessErrorKinds.ProtectionRef.LicenceNotFound,
                                    BusinessViolationLevel.Error,
                                    ResourceTypes.Messages,
                                    "Licence.Licence.LicenceNotFound",
                                    domainId.ToString(CultureInfo.InvariantCulture),
                                    clientId.ToString(CultureInfo.InvariantCulture));
                                return;
                            }
                        }
                        // The only commit point; it is reached only after exactly one row was
                        // updated.
                        scope.Complete();
                    }
                    catch (SqlException e)
                    {
                        SqlExceptionHandler.Analyze(e, br);
                    }
                    catch (SqlHelperException shex)
                    {
                        SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                    }
                }
            }
        }

        /// <summary>
        /// Update the last use date of an installed licence with the current database date.
        /// </summary>
        /// <param name="clientId">Identifier of the calling application</param>
        /// <param name="domainId">Domain identifier</param>
        /// <param name="applicationName">Name of calling application</param>
        /// <param name="forceValue">Update date even if this one is lower
        /// than the date stored in database</param>
        /// <param name="br">An error message of the operation</param>
        public static void UpdateLastDateUse(string clientId, int domainId,
            string applicationName, bool forceValue, out BusinessResult br)
        {
            // The date comes from the database helper, in contrast to the dataSource overload
            // below, which uses the local clock.
            SqlHelper sqlHelper = new SqlHelper();
            DateTime now = sqlHelper.DateTimeNow;
            // Goes through the default-connection overload, which passes string.Empty for data
            // source and base name.
            UpdateLastDateUse(clientId, domainId, applicationName, now, forceValue, out br);
        }

        /// <summary>
        /// Update the last use date of an installed licence with the current local date.
        /// </summary>
        /// <param name="dataSource">domain server address</param>
        /// <param name="dataBase">database name</param>
        /// <param name="clientId">Identifier of the calling application</param>
        /// <param name="domainId">Domain identifier</param>
        /// <param name="applicationName">Name of calling application</param>
        /// <param name="forceValue">Update date even if this one is lower
        /// than the date stored in database</param>
        /// <param name="br">An error message of the operation</param>
        public static void UpdateLastDateUse(string dataSource, string dataBase, string clientId, int domainId,
            string applicationName, bool forceValue, out BusinessResult br)
        {
            // Uses DateTime.Now from the local machine, not the database time.
            DateTime now = DateTime.Now;
            UpdateLastDateUse(dataSource, dataBase, clientId, domainId, applicationName, now, forceValue, out br);
        }

        /// <summary>
        /// Remove the update warning on a given licence
        /// </summary>
        /// <param name="clientId">Identifier of the calling application</param>
        /// <param name="domainId">Domain identifier</param>
        /// <param name="applicationName">Name of calling application</param>
        /// <param name="br">An error message of the operation</param>
        public static void AcknowledgeLicenceUpdate(string clientId, int domainId,
            string applicationName, out BusinessResult br)
        {
            // Runs without a transaction scope, unlike UpdateLastDateUse.
            br = new BusinessResult();

            using (Connect connection = new Connect(ConnectionType.Admin))
            {
                try
                {
                    connection.Open();
                    // Clearing Updated makes GetLicence report updated as false for this licence
                    // from then on.
                    string SQL = "Update [IP].[Licence] Set Updated = 'FALSE' where ApplicationName = @ApplicationName and ClientId = @ClientId and DomainId = @DomainId";

                    using (SqlCommand cmd = connection.CreateSqlCommand(SQL))
                    {
                        SqlParameter[] parameters = new[]
                                                        {
                                                            SqlParameterHelper.GetParameter("ApplicationName", applicationName),
                                                            SqlParameterHelper.GetParameter("DomainId", domainId),
                                                            SqlParameterHelper.GetParameter("ClientId", clientId)
                                                        };
                        cmd.Parameters.AddRange(parameters);
                        // Anything other than exactly one affected row is reported as
                        // LicenceNotFound; with several rows the update has already been applied,
                        // since there is no transaction to undo it.
                        if (cmd.ExecuteNonQuery() != 1)
                        {
                            br.Violations.Add(FrameworkBusinessErrorKinds.ProtectionRef.LicenceNotFound,
                                              BusinessViolationLevel.Error,
                                              ResourceTypes.Messages,
                                              "Licence.Licence.LicenceNotFound",
                                              domainId.ToString(CultureInfo.InvariantCulture),
                                              clientId.ToString(CultureInfo.InvariantCulture));
                            return;
                        }
                    }
                }
                catch (SqlException e)
                {
                    SqlExceptionHandler.Analyze(e, br);
                }
                catch (SqlHelperException shex)
                {
                    SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                }
            }
        }

        /// <summary>
        /// Set used volumes of a given licence
        /// </summary>
        /// <param name="clientId">Identifier of the calling application</param>
        /// <param name="domainId">Domain identifier</param>
        /// <param name="applicationName">Name of calling application</param>
        /// <param name="usedVolumes">New value for used volumes</param>
        /// <param name="br">An error message of the operation</param>
        public static void SetUsedVolumes(string clientId, int domainId, string applicationName,
            Stream usedVolumes, out BusinessResult br)
        {
            // Owns the connection: it is created here and disposed when the other overload
            // returns.
            using (Connect connection = new Connect(ConnectionType.Admin))
            {
                // All the work is in the overload that takes a connection, so both paths share the
                // same error handling.
                SetUsedVolumes(clientId, domainId, applicationName, usedVolumes, connection, out br);
            }
        }

        /// <summary>
        /// Set used volumes of a given licence
        /// </summary>
        /// <param name="clientId">Identifier of the calling application</param>
        /// <param name="domainId">Domain identifier</param>
        /// <param name="applicationName">Name of calling application</param>
        /// <param name="usedVolumes">New value for used volumes</param>
        /// <param name="connection">Connection to be used</param>
        /// <param name="br">An error message of the operation</param>
        public static void SetUsedVolumes(string clientId, int domainId, string applicationName,
            Stream usedVolumes, ConnectBase connection, out BusinessResult br)
        {
            // The caller owns this connection. It is opened here but not closed or disposed, so
            // the caller's using block decides its lifetime.
            br = new BusinessResult();
            try
            {
                connection.Open();

                SqlParameter[] parameters = new[]
                                                {
                                                    SqlParameterHelper.GetParameter("ApplicationName", applicationName),
                                                    SqlParameterHelper.GetParameter("DomainId", domainId),
                                                    SqlParameterHelper.GetParameter("ClientId", clientId),
                                                    SqlParameterHelper.GetParameter("ExtendedInfos", usedVolumes)
                                                };

                Assembly assembly = Assembly.GetExecutingAssembly();
                using (StreamReader sqlReader = new StreamReader(assembly.GetManifestResourceStream(_resSetUsedVolumesCommands)))
                {
                    // Runs the embedded SetUsedVolumes script with the four parameters above; its
                    // error handling carries no install-specific mapping.
                    connection.ExecuteScriptStream(sqlReader, parameters, 0);
                }
            }
            catch (SqlException e)
            {
                SqlExceptionHandler.Analyze(e, br);
            }
            catch (SqlHelperException shex)
            {
                SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
            }
        }

        /// <summary>
        /// Retrieves the licence Id for a given domain location
        /// </summary>
        /// <param name="domainLocation">return the licence id for this domain</param>
        /// <param name="br">return the result of this operation</param>
        /// <returns>Licence Id</returns>
        public static string GetLicenceId(DomainLocation domainLocation, out BusinessResult br)
        {
            // br is created first, but a null domainLocation is thrown as ArgumentNullException
            // rather than reported as a violation.
            br = new BusinessResult();
            if (domainLocation == null)
            {
                throw new ArgumentNullException("domainLocation");
            }
            string licenceId = null;
            // Connects to the server and database stored in domainLocation instead of the default
            // admin connection.
            using (Connect connection = new Connect(domainLocation.DataSource, domainLocation.DataBaseName, string.Empty, string.Empty, ConnectionType.Admin))
            {
                try
                {
                    connection.Open();
                    const string SQL = "Select LicenceId from [IP].[Licence] where ApplicationName = @ApplicationName and ClientId = @ClientId and DomainId = @DomainId";
                    using (SqlCommand cmd = connection.CreateSqlCommand(SQL))
                    {
                        // The application name comes from the "ApplicationName" extended property,
                        // and the ClientId parameter is filled from the location's
                        // ProviderClientId.
                        SqlParameter[] parameters = new[]
                                                        {
                            SqlParameterHelper.GetParameter("ApplicationName", domainLocation.BaseExtendedProperties.ExtendedProperties["ApplicationName"]),
                            SqlParameterHelper.GetParameter("DomainId", domainLocation.Id),
                            SqlParameterHelper.GetParameter("ClientId", domainLocation.ProviderClientId)
                        };
                        cmd.Parameters.AddRange(parameters);
                        // The `as` cast gives null when no row matches or LicenceId is NULL.
                        licenceId = cmd.ExecuteScalar() as string;
                    }
                }
                catch (SqlException e)
                {
                    SqlExceptionHandler.Analyze(e, br);
                }
                catch (SqlHelperException shex)
                {
                    SqlExceptionHandler.Analyze(shex.InnerException as SqlException, br);
                }
            }
            // Null here can also follow a caught SQL error, so callers must check br to tell a
            // missing id from a failure.
            return licenceId;
        }
    }
}
