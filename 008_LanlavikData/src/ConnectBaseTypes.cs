using System;
using Lanlavik.Data.SqlClient;
using Lanlavik.Data.Internal;


namespace Lanlavik.Data
{
    internal enum ConnectionAccess
    {
        ReadOnly,
        ReadWrite,
        // Accès à la base (en écriture), comme ReadWrite.
        DataBase,
        // Lecture seule (même valeur que ReadOnly).
        Read = ReadOnly
    }
    public enum ConnectionType
    {
        Default = 0,
        BackgroundWorker,
        AdminIP,
        // Connexions d'administration, construites comme AdminIP.
        Admin,
        Administration,
        MachineSql,
        // Connexions directes, construites comme Default.
        DirectConnection,
        Single,
        SqlConnection
    }

    internal static class ConnectionTypeExtensions
    {
        /// <summary>
        /// Vrai pour une connexion d'administration : le compte d'installation et la chaîne AdminIP la servent.
        /// </summary>
        internal static bool IsAdministration(this ConnectionType connectionType)
        {
            return connectionType == ConnectionType.AdminIP || connectionType == ConnectionType.Admin
                || connectionType == ConnectionType.Administration || connectionType == ConnectionType.MachineSql;
        }
    }
    public enum WorkLoadMode
    {
        Single,
        MasterAndMultiReadOnlySlave
    }

    internal interface IConnectBaseListener
    {
        /// <summary>
        /// The connection is passed as a weak reference so that a listener does not keep it alive.
        /// </summary>
        void OnStartTrace(Int32 sid, Int32 pendingTraceId, WeakReference<ConnectBase> ConnectBaseWeakRef);
        void OnStopTrace(SqlTrace sqlTraceInfos);
        /// <summary>
        /// Takes the connection as object, so callers must not assume a specific connection type.
        /// </summary>
        bool HasToTraceConnection(object sqlConnection);
    }
}
