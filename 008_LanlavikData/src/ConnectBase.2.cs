using System;
using Lanlavik.Data.SqlClient;
using Lanlavik.Data.Internal;


namespace Lanlavik.Data
{
    internal enum ConnectionAccess
    {
        ReadOnly,
        ReadWrite
    }
    public enum ConnectionType
    {
        Default = 0,
        BackgroundWorker,
        AdminIP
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
