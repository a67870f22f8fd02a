using System.Transactions;
using Lanlavik.Data;

namespace Lanlavik
{
    /// <summary>
    /// Session over an AdminIP connection, which gets the install login and server and catalog
    /// completion, with ReadCommitted isolation.
    /// </summary>
    internal class DataAccessInternalAdminSession : Lanlavik.Data.SqlClient.DataAccessSessionBase
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="br">BusinessResult de la méthode appelante</param>
        internal DataAccessInternalAdminSession(Lanlavik.Data.BusinessResult br)
            : this(new ConnectBase(ConnectionType.AdminIP), TransactionScopeOption.Required, br, ConnectionAccess.ReadWrite)
        {
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="scopeOption">TransactionScopeOption</param>
        /// <param name="br">BusinessResult de la méthode appelante</param>
        /// <param name="access">ConnectionAccess pour le paramétrage du ReadOnly</param>
        internal DataAccessInternalAdminSession(TransactionScopeOption scopeOption, Lanlavik.Data.BusinessResult br, ConnectionAccess access = ConnectionAccess.ReadWrite)
            : this(new ConnectBase(ConnectionType.AdminIP), scopeOption, br, access)
        {
        }

        /// <summary>
        /// A caller-supplied connection is used as given. Isolation is always ReadCommitted,
        /// whatever scopeOption says.
        /// </summary>
        internal DataAccessInternalAdminSession(ConnectBase connection, TransactionScopeOption scopeOption, Lanlavik.Data.BusinessResult br, ConnectionAccess access = ConnectionAccess.ReadWrite)
            : base(connection, scopeOption, br, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }, access)
        {
        }

        /// <summary>
        /// Créer un handler d'erreur
        /// </summary>
        /// <returns>DataAccessExceptionHandlerBase</returns>
        protected override Lanlavik.Data.SqlClient.DataAccessExceptionHandlerBase CreateExceptionHandler()
        {
            // Every SQL violation in this session ends up as a business violation in br.
            return new DataAccessCommonExceptionHandler();
        }
    }
}
