/*
 * Exposes a fixed provider identifier and reads the database name and server instance out of the
 * current SQL connection string. Both readers parse the string with SqlConnectionStringBuilder and
 * fall back to an empty string when no string is configured or it cannot be parsed.
 */
using System;
using Lanlavik.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Lanlavik.Progiciel.Data.Backup
{
    public static class BackupProviderTechnicHelper
    {
        /// <summary>
        /// Guid of this provider
        /// </summary>
        public static Guid IdProviderForDescription
        {
            // A new Guid is parsed on each read, always with the same value, so callers compare it
            // by equality.
            get { return new Guid("FA7C82F3-CF02-4275-B2B7-02BDC4CD0FD4"); }
        }

        #region Connection Properties

        internal static string GetCurrentBaseName()
        {
            string baseName = string.Empty;

            // For a string such as Data Source=Srv1;Initial Catalog=Sales this method returns
            // Sales, and GetCurrentInstance returns Srv1.
            string cs = ConnectBase.ConnectionStringRule.GetConnectionString(ConnectionType.SqlConnection, true);
            if (!string.IsNullOrEmpty(cs))
            {
                SqlConnectionStringBuilder scsb = null;
                // Parse errors are swallowed so that a malformed string yields an empty name
                // instead of an exception.
                try
                {
                    scsb = new SqlConnectionStringBuilder(cs);
                }
                #region catch SqlConnectionStringBuilder exceptions
                catch (KeyNotFoundException)
                {
                }
                catch (System.FormatException)
                {
                }
                catch (System.ArgumentException)
                {
                }
                #endregion
                if (scsb != null)
                {
                    // InitialCatalog is itself empty when the string has no catalog key.
                    baseName = scsb.InitialCatalog;
                }
            }
            return baseName;
        }

        internal static string GetCurrentInstance()
        {
            string instance = string.Empty;

            string cs = ConnectBase.ConnectionStringRule.GetConnectionString(ConnectionType.SqlConnection, true);
            if (!string.IsNullOrEmpty(cs))
            {
                SqlConnectionStringBuilder scsb = null;
                try
                {
                    scsb = new SqlConnectionStringBuilder(cs);
                }
                #region catch SqlConnectionStringBuilder exceptions
                catch (KeyNotFoundException)
                {
                }
                catch (System.FormatException)
                {
                }
                catch (System.ArgumentException)
                {
                }
                #endregion
                if (scsb != null)
                {
                    instance = scsb.DataSource;
                }
            }
            return instance;
        }
        #endregion
    }
}
