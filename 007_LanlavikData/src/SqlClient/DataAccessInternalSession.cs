/*
 * Wraps the session base with a fixed ReadCommitted isolation level and the common exception
 * handler. The one-argument constructor also supplies a null connection, a Required transaction
 * scope and read-write access; the fuller constructor lets callers choose these instead.
 */
namespace Lanlavik.Data.SqlClient
{
    using System.Transactions;

    internal class DataAccessInternalSession : DataAccessSessionBase
    {
        internal DataAccessInternalSession(BusinessResult br)
            : this(null, TransactionScopeOption.Required, br, ConnectionAccess.ReadWrite)
        { }

        internal DataAccessInternalSession(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br, ConnectionAccess access = ConnectionAccess.ReadWrite)
            : base(connection, scopeOption, br, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }, access)
        { }

        /// <summary>
        /// Each call builds a new handler instance; none is cached here.
        /// </summary>
        protected override DataAccessExceptionHandlerBase CreateExceptionHandler()
        {
            return new DataAccessCommonExceptionHandler();
        }
    }
}
