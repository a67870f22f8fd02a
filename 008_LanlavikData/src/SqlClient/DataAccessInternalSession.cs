/*
 * Builds a data-access session that fills a BusinessResult. The one-argument constructor forwards
 * a null connection, a Required transaction scope and read-write access to the full constructor,
 * which passes ReadCommitted isolation to the base session.
 */
using System.Diagnostics.CodeAnalysis;
using System.Transactions;

using Lanlavik.Data;
using Lanlavik.Diagnostics;

namespace Lanlavik.Data.SqlClient
{
    internal class DataAccessInternalSession : DataAccessSessionBase
    {
        /// <summary>
        /// internal used for business result filling.
        /// </summary>
        internal DataAccessInternalSession(BusinessResult br) : this(null, TransactionScopeOption.Required, br, ConnectionAccess.ReadWrite) { }
        /// <summary>
        /// internal used for business result filling.
        /// </summary>
        internal DataAccessInternalSession(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br, ConnectionAccess access = ConnectionAccess.ReadWrite) : 
            base(
                    connection,
                    scopeOption,
                    br,
                    new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted },
                    access
                )
        {
        }

        /// <summary>
        /// Hook for the base session. Each call returns a new DataAccessCommonExceptionHandler
        /// rather than a shared one.
        /// </summary>
        protected override DataAccessExceptionHandlerBase CreateExceptionHandler()
        {
            return new Lanlavik.DataAccessCommonExceptionHandler();
        }
    }
}
