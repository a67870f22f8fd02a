/*
 * Starts a SQL Server trace on the SPID of a ConnectBase connection when it opens, and stops it
 * when the connection closes or breaks, passing the returned statistics to listeners. Listeners
 * live in one static collection that every instance shares under a single lock, and a connection
 * is traced only when at least one of them accepts it. Each instance guards its pending trace id
 * and SPID with _pendingTraceLock, so it has at most one trace at a time. StopPendingTrace resets
 * the id to 0, which lets the next open start a new trace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using Lanlavik.Data.SqlClient;

namespace Lanlavik.Data
{
    /// <summary>
    /// Gère les traces SQL serveur d'une <see cref="ConnectBase"/> : une trace par SPID est lancée
    /// à l'ouverture de la connexion (<c>[IW].[CaptureStart]</c>) et arrêtée à sa fermeture
    /// (<c>[IW].[CaptureStop]</c>) ; ses statistiques sont données aux écouteurs enregistrés.
    /// </summary>
    internal class SqlTraceManager
    {
        /// <summary>
        /// Shared by all instances; every read or write goes through
        /// _currentConnectionTracersLocker.
        /// </summary>
        static readonly Collection<IConnectBaseListener> _currentConnectionTracers = new Collection<IConnectBaseListener>();
        static readonly object _currentConnectionTracersLocker = new object();

        readonly ConnectBase _connectBase;
        readonly object _pendingTraceLock = new object();
        /// <summary>
        /// 0 means no trace is pending. It takes the id from [IW].[CaptureStart] and goes back to 0
        /// only after a successful stop and notification.
        /// </summary>
        int _pendingTraceID;
        /// <summary>
        /// C# lock is reentrant, so this flag is what stops a nested call on the same thread from
        /// stopping the same trace a second time while a stop is running.
        /// </summary>
        bool _isClosingPendingTrace;
        /// <summary>
        /// SPID the pending trace was started on, checked again at every later open.
        /// </summary>
        int _currentConnectionSpid;

        public SqlTraceManager(ConnectBase connectBase)
        {
            _connectBase = connectBase;
            // Tracing is allowed by default and can be turned off per instance through the
            // property.
            IsSqlTracingAuthorizedForThisInstance = true;
        }

        /// <summary>
        /// Indique si les traces peuvent être lancées pour cette connexion.
        /// </summary>
        public bool IsSqlTracingAuthorizedForThisInstance { get; set; }

        internal static void RegisterSqlConnectionTracer(IConnectBaseListener tracer)
        {
            lock (_currentConnectionTracersLocker)
            {
                // Duplicates are ignored, so a listener registered twice is still notified once.
                if (!_currentConnectionTracers.Contains(tracer))
                {
                    _currentConnectionTracers.Add(tracer);
                }
            }
        }

        internal static bool UnRegisterSqlConnectionTracer(IConnectBaseListener tracer)
        {
            lock (_currentConnectionTracersLocker)
            {
                return _currentConnectionTracers.Remove(tracer);
            }
        }

        static bool HasToTraceConnection(SqlConnection c)
        {
            lock (_currentConnectionTracersLocker)
            {
                // False when no listener is registered.
                return _currentConnectionTracers.Any(item => item.HasToTraceConnection(c));
            }
        }

        static void GiveTraceInfosToTracers(SqlTrace traceInfos)
        {
            lock (_currentConnectionTracersLocker)
            {
                // Every registered listener gets the stop statistics, not only those that accepted
                // the connection at start. They are called while the static lock is held, so
                // registration from another thread waits until they return.
                foreach (IConnectBaseListener tracer in _currentConnectionTracers)
                {
                    tracer.OnStopTrace(traceInfos);
                }
            }
        }

        /// <summary>
        /// À l'ouverture, lance au plus une trace par instance (sur le même SPID) ; à la fermeture
        /// ou à la rupture de la connexion, arrête la trace en cours.
        /// </summary>
        public void HandleSqlTracesOnConnectionStateChanged(ConnectionState currentState)
        {
            SqlConnection connection = _connectBase.CurrentConnection;
            if (currentState == ConnectionState.Open)
            {
                if (IsSqlTracingAuthorizedForThisInstance && HasToTraceConnection(connection))
                {
                    lock (_pendingTraceLock)
                    {
                        // A trace left pending from an earlier open is kept only if the connection
                        // reopened on the same SPID. Otherwise the call throws and no second trace
                        // is started.
                        if (_pendingTraceID != 0)
                        {
                            if (_currentConnectionSpid != SelectSpidOnOpennedConnection(connection))
                            {
                                throw new InvalidOperationException("La Trace en cours pour cette instance de ConnectBase à déjà été lancée sur un autre SPID que le SPID courant.");
                            }
                        }
                        else
                        {
                            _currentConnectionSpid = SelectSpidOnOpennedConnection(connection);
                            _pendingTraceID = StartTrace(_currentConnectionSpid, connection);
                            List<IConnectBaseListener> tracers;
                            lock (_currentConnectionTracersLocker)
                            {
                                // Listeners are copied under the static lock and called after it
                                // is released, but still inside _pendingTraceLock.
                                tracers = _currentConnectionTracers.Where(item => item.HasToTraceConnection(connection)).ToList();
                            }
                            foreach (IConnectBaseListener tracer in tracers)
                            {
                                // The weak reference lets listeners reach the ConnectBase without
                                // keeping it alive.
                                tracer.OnStartTrace(_currentConnectionSpid, _pendingTraceID, new WeakReference<ConnectBase>(_connectBase));
                            }
                        }
                    }
                }
            }
            else if (currentState == ConnectionState.Closed || currentState == ConnectionState.Broken)
            {
                StopPendingTrace();
            }
        }

        /// <summary>
        /// Pour terminer la trace en cas de fin de vie anormale de la connexion.
        /// </summary>
        public void StopPendingTrace()
        {
            // Unlocked read as a quick exit when nothing is pending; the value is checked again
            // under the lock.
            if (_pendingTraceID > 0)
            {
                lock (_pendingTraceLock)
                {
                    if (_pendingTraceID > 0 && !_isClosingPendingTrace)
                    {
                        _isClosingPendingTrace = true;
                    }
                    else
                    {
                        return;
                    }

                    try
                    {
                        SqlConnection connection = _connectBase.CurrentConnection;
                        // The connection state is read before the stop. StopTrace leaves the
                        // current connection as it is and opens its own when needed.
                        bool connectionIsStillClosedAfterTrace = connection.State == ConnectionState.Closed || connection.State == ConnectionState.Broken;
                        SqlTrace traceInfos = StopTrace(_pendingTraceID, connection, _connectBase.ConnectionString);
                        traceInfos.IsConnectionClosed = connectionIsStillClosedAfterTrace;
                        GiveTraceInfosToTracers(traceInfos);
                        // Reached only if the stop and every listener succeed. If either throws,
                        // the id stays set so a later call can retry, and finally still clears the
                        // closing flag.
                        _pendingTraceID = 0;
                    }
                    finally
                    {
                        _isClosingPendingTrace = false;
                    }
                }
            }
        }

        static int SelectSpidOnOpennedConnection(SqlConnection oppenedConnection)
        {
            if (oppenedConnection == null)
            {
                throw new ArgumentNullException("oppenedConnection");
            }
            if (oppenedConnection.State != ConnectionState.Open)
            {
                throw new ArgumentException("Connection should be openned.", "oppenedConnection");
            }
            using (SqlCommand spidCommand = new SqlCommand("SELECT @@SPID", oppenedConnection))
            {
                // The scalar comes back boxed as a short, so it must be unboxed as Int16 before
                // widening to int; a direct (int) unboxing would throw InvalidCastException.
                object spidScalar = spidCommand.ExecuteScalar();
                if (spidScalar != null)
                {
                    // @@SPID est un smallint.
                    return (Int16)spidScalar;
                }
            }
            // Reached when ExecuteScalar returns null, for example when the command yields no row.
            throw new SqlHelperException("Unable to select @@SPID, command result is null.");
        }

        static int StartTrace(int spid, SqlConnection connection)
        {
            // Transaction.Current is null inside this scope, so the trace calls are kept out of
            // the caller's ambient System.Transactions transaction.
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("[IW].[CaptureStart]", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add(SqlParameterHelper.GetParameter("eSPID", (int?)spid));
                        SqlParameter traceId = cmd.Parameters.Add("sTraceId", SqlDbType.Int);
                        traceId.Direction = ParameterDirection.Output;
                        cmd.ExecuteNonQuery();
                        // The output parameter is filled only after execution. Only SqlException
                        // is wrapped; other failures, such as a null id failing the cast, pass
                        // through as they are.
                        return (Int32)traceId.Value;
                    }
                }
                catch (SqlException se)
                {
                    throw new SqlHelperException(se.Message, se);
                }
            }
        }

        static SqlTrace StopTrace(int traceId, SqlConnection currentConnection, string connectionString)
        {
            // Quand la connexion est déjà fermée, la trace est arrêtée par une nouvelle connexion.
            bool connectionStillOpenned = currentConnection.State == ConnectionState.Open;
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                // When the current connection is not open, a new one is built from the connection
                // string. It is opened inside the suppressing scope, so it does not enlist in an
                // ambient transaction.
                SqlConnection connection = connectionStillOpenned ? currentConnection : new SqlConnection(connectionString);
                try
                {
                    if (!connectionStillOpenned)
                    {
                        connection.Open();
                    }
                    using (SqlCommand cmd = new SqlCommand("[IW].[CaptureStop]", connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add(SqlParameterHelper.GetParameter("eTraceId", (int?)traceId));
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            SqlTrace traceInfos = new SqlTrace();
                            // With no row returned, the SqlTrace keeps its default values.
                            if (rdr.Read())
                            {
                                // Every column is read as decimal. The Int32 casts drop any
                                // fraction (12.7 reads gives 12) and throw OverflowException
                                // outside the Int32 range.
                                traceInfos.EstimatedCost = (Double)rdr.GetDecimal(rdr.GetOrdinal("EstimatedCost"));
                                traceInfos.Duration = (Double)rdr.GetDecimal(rdr.GetOrdinal("Duration"));
                                traceInfos.Reads = (Int32)rdr.GetDecimal(rdr.GetOrdinal("Reads"));
                                traceInfos.Writes = (Int32)rdr.GetDecimal(rdr.GetOrdinal("Writes"));
                                traceInfos.Cpu = (Double)rdr.GetDecimal(rdr.GetOrdinal("CPU"));
                                traceInfos.RowCounts = (Int32)rdr.GetDecimal(rdr.GetOrdinal("RowCounts"));
                            }
                            return traceInfos;
                        }
                    }
                }
                catch (SqlException se)
                {
                    throw new SqlHelperException(se.Message, se);
                }
                finally
                {
                    // Only the connection created here is disposed; the caller's open connection
                    // is left untouched.
                    if (!connectionStillOpenned)
                    {
                        connection.Dispose();
                    }
                }
            }
        }
    }
}
