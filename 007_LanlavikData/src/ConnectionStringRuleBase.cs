using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Lanlavik.Configuration;
using Lanlavik.Data.SqlClient;

namespace Lanlavik.Data
{
    public class ConnectionStringRuleBase
    {
        /// <summary>
        /// Each of these instance fields caches one string once a non-empty value has been read; a
        /// setter stores a value directly, and setting null or empty makes the next get read the
        /// setting again.
        /// </summary>
        private string _default_DBConnectionString;
        private string _backgroundWorker_DBConnectionString;
        private string _adminIP_DBConnectionString;
        private string _readOnlyDefault_DBConnectionString;
        private string _readOnlyBackgroundWorker_DBConnectionString;
        /// <summary>
        /// These two are static, so every instance shares them; the nullable bool tells "never set"
        /// apart from an explicit false.
        /// </summary>
        private static string _workStationId;
        private static bool? _clearDataSourceInDefaultConnectionString;

        internal string Default_DBConnectionString
        {
            get
            {
                if (_default_DBConnectionString.IsNullOrEmpty())
                {
                    _default_DBConnectionString = SetupParameters.Default.Service.Default_DBConnectionString.DeobfuscateConnectionString();
                }
                return _default_DBConnectionString;
            }
            set { _default_DBConnectionString = value; }
        }

        internal string BackgroundWorker_DBConnectionString
        {
            get
            {
                /***************
               *  Lorsque SetupParameters.Default.Service.BackgroundWorker_DBConnectionString est des fois vide alors c'est la connexion Default_DBConnectionString qui est utilisé
               * ************/
                if (_backgroundWorker_DBConnectionString.IsNullOrEmpty())
                {
                    _backgroundWorker_DBConnectionString = SetupParameters.Default.Service.BackgroundWorker_DBConnectionString.DeobfuscateConnectionString();
                    // Example: with an empty background-worker setting and a non-empty default
                    // setting, this property returns the default string; if both are empty it
                    // stays empty and the lookup repeats next time.
                    if (_backgroundWorker_DBConnectionString.IsNullOrEmpty())
                    {
                        _backgroundWorker_DBConnectionString = Default_DBConnectionString;
                    }
                }

                return _backgroundWorker_DBConnectionString;
            }
            set { _backgroundWorker_DBConnectionString = value; }
        }

        internal string AdminIP_DBConnectionString
        {
            get
            {
                /***************
               *  Lorsque SetupParameters.Default.Service.AdminIP_DBConnectionString est des fois vide alors c'est la valeur "User Id=AdminIP" qui est utilisée
               * ************/
                if (_adminIP_DBConnectionString.IsNullOrEmpty())
                {
                    _adminIP_DBConnectionString = SetupParameters.Default.Service.AdminIP_DBConnectionString.DeobfuscateConnectionString();
                    if (_adminIP_DBConnectionString.IsNullOrEmpty())
                    {
                        // This literal ensures the AdminIP property never returns an empty string,
                        // so admin-type lookups never reach the exception in GetConnectionString.
                        _adminIP_DBConnectionString = "User Id=AdminIP";
                    }
                }
                return _adminIP_DBConnectionString;
            }
            set { _adminIP_DBConnectionString = value; }
        }

        internal string ReadOnlyDefault_DBConnectionString
        {
            get
            {
                if (_readOnlyDefault_DBConnectionString.IsNullOrEmpty())
                {
                    _readOnlyDefault_DBConnectionString = SetupParameters.Default.Service.ReadOnlyDefault_DBConnectionString.DeobfuscateConnectionString();
                }
                return _readOnlyDefault_DBConnectionString;
            }
            set { _readOnlyDefault_DBConnectionString = value; }
        }

        internal string ReadOnlyBackgroundWorker_DBConnectionString
        {
            get
            {
                /***************
               *  Lorsque SetupParameters.Default.Service.ReadOnlyBackgroundWorker_DBConnectionString est des fois vide alors c'est la connexion ReadOnlyDefault_DBConnectionString qui est utilisé
               * ************/
                if (_readOnlyBackgroundWorker_DBConnectionString.IsNullOrEmpty())
                {
                    _readOnlyBackgroundWorker_DBConnectionString = SetupParameters.Default.Service.ReadOnlyBackgroundWorker_DBConnectionString.DeobfuscateConnectionString();
                    if (_readOnlyBackgroundWorker_DBConnectionString.IsNullOrEmpty())
                    {
                        // Same fallback as for the background worker, but to the read-only
                        // default, so a read-only request never falls back to a read-write string
                        // here.
                        _readOnlyBackgroundWorker_DBConnectionString = ReadOnlyDefault_DBConnectionString;
                    }
                }

                return _readOnlyBackgroundWorker_DBConnectionString;
            }
            set { _readOnlyBackgroundWorker_DBConnectionString = value; }
        }

        internal static string WorkStationId
        {
            get
            {
                // The machine name is used whenever no value, or an empty value, has been set.
                if (_workStationId.IsNullOrEmpty())
                {
                    _workStationId = System.Environment.MachineName;
                }
                return _workStationId;
            }
            set { _workStationId = value; }
        }

        public static bool ClearDataSourceInDefaultConnectionString
        {
            get
            {
                // A value set through the setter wins; until one is set, the setting is read on
                // each get and nothing is cached.
                if (_clearDataSourceInDefaultConnectionString.HasValue)
                {
                    return _clearDataSourceInDefaultConnectionString.Value;
                }
#pragma warning disable 612
                return SetupParameters.Default.Service.ClearDataSourceInDefaultConnectionString.Value;
#pragma warning restore 612
            }
            set { _clearDataSourceInDefaultConnectionString = value; }
        }


        /// <exception cref="DBConnectionException">An exception is return if the connectionString is still null or empty.</exception>
		public virtual string GetConnectionString(ConnectionType connectionType, bool seekForDatabase)
		{
			// The rule of this base class reads the settings only and has no database to look for.
			return GetConnectionString(connectionType);
		}

		/// <exception cref="DBConnectionException">An exception is return if the connectionString is still null or empty.</exception>
		public virtual string GetConnectionString(ConnectionType connectionType)
        {
            string connectionString = string.Empty;
            // Any work-load mode or access value not listed leaves connectionString empty, which
            // ends in the exception below rather than in a silent default.
            switch (ConnectionAccessHelper.WorkLoadMode)
            {
                case WorkLoadMode.Single:
                    connectionString = GetDefaultConnectionString(connectionType);
                    break;
                case WorkLoadMode.MasterAndMultiReadOnlySlave:
                     switch (ConnectionAccessHelper.CurrentAccess)
                     {
                         case ConnectionAccess.Read:
                              // Example: Read access with ConnectionType.BackgroundWorker gives
                              // the read-only background string, or the read-only default when
                              // that setting is empty; any other type uses the read-only default.
                              if (connectionType == ConnectionType.BackgroundWorker)
                              {
                                  connectionString = ReadOnlyBackgroundWorker_DBConnectionString;
                              }
                              else
                              {
                                  connectionString = ReadOnlyDefault_DBConnectionString;
                              }
                              break;
                         case ConnectionAccess.ReadWrite:
                         // DataBase access is treated like ReadWrite and uses the same strings as
                         // Single mode.
                         case ConnectionAccess.DataBase:
                              connectionString = GetDefaultConnectionString(connectionType);
                              break;
                     }
                    break;
            }
            // Reached with an empty string when the mode or access is unhandled, or when the
            // setting behind the chosen property and its fallback are both empty.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new DBConnectionException("La chaine de connexion correspondant au ConnectionType '" +
                                          connectionType.ToString() +
                                          "' n'a pas été définie dans le fichier Parameter.Setup.Config.");
            }

            return connectionString;
        }

        private string GetDefaultConnectionString(ConnectionType connectionType)
        {
            string connectionString;
            // Admin, Administration and MachineSql all share the AdminIP string; any type not
            // listed uses the default string.
            switch (connectionType)
            {
                case ConnectionType.Default:
                    connectionString = Default_DBConnectionString;
                    break;
                case ConnectionType.BackgroundWorker:
                    connectionString = BackgroundWorker_DBConnectionString;
                    break;
                case ConnectionType.AdminIP:
                case ConnectionType.Admin:
                case ConnectionType.Administration:
                case ConnectionType.MachineSql:
                    connectionString = AdminIP_DBConnectionString;
                    break;
                default:
                    connectionString = Default_DBConnectionString;
                    break;
            }
            return connectionString;
        }

		/// <summary>
		/// Permet de supprimer du cache la chaine de connexion courante(par thread)
		/// </summary>
		public virtual void ClearCurrentCacheConnectionString()
        {
            //Méthode à définir dans les classes dérivées
        }
		/// <summary>
		/// Permet de supprimer du cache les chaînes de connexion.
		/// </summary>
		public virtual void ClearAllCacheConnectionStrings()
        {
            //Méthode à définir dans les classes dérivées
        }

        /// <summary>
        /// Permet de récupérer les valeurs des chaînes de connexion actuellement stockées en cache. Principalement utilisé pour retourner les chaînes pour monitoring réseaux, mais peut être aussi appelé pour debugging d'éventuels problèmes de connexion. N'interdit pas le ClearAllCachConnectionStrings
        /// </summary>
		internal virtual IEnumerable<string> GetCachedConnectionStrings()
        {
            // No cache exists in this base rule, so the sequence is always empty.
            return Enumerable.Empty<string>();
        }
    }
}
