using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using System.Transactions;

namespace Lanlavik
{
    /// <summary>
    /// Implémentation de <see cref="IDataAccessSession"/> pour accéder aux serveurs internes d'administration.
    /// Cette classe force la transaction SQL au niveau de sérialisation Read Committed
    /// </summary>
    internal class DataAccessInternalAdminSession : DataAccessSessionBase
    {
        /// <summary>
        /// Both shorter constructors target the AdminIP connection type, so every session built
        /// through them reaches the internal administration server.
        /// </summary>
        internal DataAccessInternalAdminSession(BusinessResult br)
            : this(new ConnectBase(ConnectionType.AdminIP), TransactionScopeOption.Required, br)
        {
        }

        internal DataAccessInternalAdminSession(TransactionScopeOption scopeOption, BusinessResult br, ConnectionAccess access = ConnectionAccess.ReadWrite)
            : this(new ConnectBase(ConnectionType.AdminIP), scopeOption, br, access)
        {
        }

        /// <summary>
        /// Isolation is pinned to ReadCommitted here, whatever the scope option or access mode
        /// chosen by the caller.
        /// </summary>
        internal DataAccessInternalAdminSession(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br, ConnectionAccess access = ConnectionAccess.ReadWrite)
            : base(connection, scopeOption, br, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted }, access)
        {
        }

        /// <summary>
        /// Crée l'objet chargé de prendre en charge les exceptions sur SQL Server.
        /// </summary>
        /// <returns>Le gestionnaire d'exception créé.</returns>
        protected override DataAccessExceptionHandlerBase CreateExceptionHandler()
        {
            // A new handler per session; it maps every constraint kind to a business violation.
            return new DataAccessCommonExceptionHandler();
        }
    }
}
