/*
 * Process-wide SQL trace listener. It registers itself once with SqlTraceManager, then stores
 * trace callbacks in the current ServiceContextBase. It records only while a current context
 * exists and has SQL tracing enabled; calls outside any service context are ignored.
 */
namespace Lanlavik.ServiceModel
{
    using System;
    using Lanlavik.Data;

    /// <summary>
    /// Assure le traçage de l'execution des requetes Sql sur le thread courant.
    /// </summary>
    internal class SqlTraceListenerForCurrentOperation : IConnectBaseListener
    {
        private static readonly object _instanceLock = new object();
        private static SqlTraceListenerForCurrentOperation _instance = null;

        private readonly object _registerationLockOnConnectBase = new object();
        private bool _registeredOnConnectBase = false;

        public static SqlTraceListenerForCurrentOperation Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating one.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new SqlTraceListenerForCurrentOperation();
                        }
                    }
                }

                return _instance;
            }
        }

        internal static void StartTracingCurrentOperation()
        {
            // Safe to call on every operation; registration with SqlTraceManager happens only on
            // the first call.
            Instance.RegisterOnConnectBase();
        }

        public bool HasToTraceConnection(object sqlConnection)
        {
            // The connection argument is not used; the decision depends only on the current
            // service context.
            return HasToTraceConnection();
        }

        private bool HasToTraceConnection()
        {
            if (ServiceContextBase.Current != null)
            {
                return ServiceContextBase.Current.IsSqlTracingEnabled;
            }

            return false;
        }

        public void OnStartTrace(int sid, int pendingTraceId, WeakReference<ConnectBase> connectBaseWeakRef)
        {
            if (HasToTraceConnection() && ServiceContextBase.Current != null)
            {
                // Counts the traces started in this context and keeps only a weak reference to the
                // connection, so the list does not keep it alive.
                ServiceContextBase.Current.StartedSqlTracesCount++;
                ServiceContextBase.Current.SqlConnectBaseList.Add(connectBaseWeakRef);
            }
        }

        public void OnStopTrace(SqlTrace sqlTraceInfos)
        {
            if (HasToTraceConnection() && ServiceContextBase.Current != null)
            {
                ServiceContextBase.Current.SqlTraces.Add(sqlTraceInfos);
            }
        }

        private void RegisterOnConnectBase()
        {
            lock (_registerationLockOnConnectBase)
            {
                // The flag is checked and set under the lock, so concurrent first calls register
                // the listener only once.
                if (!_registeredOnConnectBase)
                {
                    SqlTraceManager.RegisterSqlConnectionTracer(this);
                    _registeredOnConnectBase = true;
                }
            }
        }
    }
}
