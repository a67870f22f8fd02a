using System;
using System.ComponentModel;
using System.Transactions;

namespace Lanlavik.Progiciel.Data.SqlClient
{
    /// <summary>
    /// Session d'accès aux données.
    /// </summary>
    public class DataAccessSession : Lanlavik.Data.SqlClient.DataAccessSessionBase
    {
        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessSession"/>.
        /// </summary>
        /// <param name="scopeOption">Option de la portée de transaction.</param>
        /// <param name="br">Le résultat métier.</param>
        public DataAccessSession(TransactionScopeOption scopeOption, Lanlavik.Data.BusinessResult br)
            : this(null, scopeOption, br)
        { }

        /// <summary>
        /// Internal overloads add the access mode, read-write by default.
        /// </summary>
        internal DataAccessSession(TransactionScopeOption scopeOption, Lanlavik.Data.BusinessResult br, Lanlavik.Data.ConnectionAccess access = Lanlavik.Data.ConnectionAccess.ReadWrite)
            : this(null, scopeOption, br, access)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessSession"/>.
        /// </summary>
        /// <param name="br">Le résultat métier.</param>
        public DataAccessSession(Lanlavik.Data.BusinessResult br)
            : this(null, TransactionScopeOption.Required, br)
        { }

        internal DataAccessSession(Lanlavik.Data.BusinessResult br, Lanlavik.Data.ConnectionAccess access = Lanlavik.Data.ConnectionAccess.ReadWrite)
            : this(null, TransactionScopeOption.Required, br, access)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessSession"/>.
        /// </summary>
        /// <param name="connection">La connexion.</param>
        /// <param name="br">Le résultat métier.</param>
        public DataAccessSession(Lanlavik.Data.ConnectBase connection, Lanlavik.Data.BusinessResult br)
            : this(connection, TransactionScopeOption.Required, br)
        { }

        internal DataAccessSession(Lanlavik.Data.ConnectBase connection, Lanlavik.Data.BusinessResult br, Lanlavik.Data.ConnectionAccess access = Lanlavik.Data.ConnectionAccess.ReadWrite)
            : this(connection, TransactionScopeOption.Required, br, access)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessSession"/>.
        /// </summary>
        /// <param name="connection">La connexion.</param>
        /// <param name="scopeOption">Option de la portée de transaction.</param>
        /// <param name="br">Le résultat métier.</param>
        public DataAccessSession(Lanlavik.Data.ConnectBase connection, TransactionScopeOption scopeOption, Lanlavik.Data.BusinessResult br)
            : base(connection, scopeOption, br)
        { }

        /// <summary>
        /// Read committed isolation is forced here; the parameterless path keeps the base default
        /// options.
        /// </summary>
        internal DataAccessSession(Lanlavik.Data.ConnectBase connection, TransactionScopeOption scopeOption, Lanlavik.Data.BusinessResult br, Lanlavik.Data.ConnectionAccess access = Lanlavik.Data.ConnectionAccess.ReadWrite)
            : base(connection, scopeOption, br, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted }, access)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessSession"/>.
        /// </summary>
        /// <param name="connection">La connexion.</param>
        /// <param name="scopeOption">Option de la portée de transaction.</param>
        /// <param name="br">Le résultat métier.</param>
        /// <param name="transactionTimeout">Délai d'expiration de la transaction, en secondes.</param>
        [Browsable(false)]
        public DataAccessSession(Lanlavik.Data.ConnectBase connection, TransactionScopeOption scopeOption, Lanlavik.Data.BusinessResult br, int transactionTimeout)
            : base(connection, scopeOption, br, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted, Timeout = new TimeSpan(0, 0, transactionTimeout) }, Lanlavik.Data.ConnectionAccess.ReadWrite)
        { }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessSession"/>.
        /// </summary>
        /// <param name="connection">La connexion.</param>
        /// <param name="scopeOption">Option de la portée de transaction.</param>
        /// <param name="br">Le résultat métier.</param>
        /// <param name="transactionOptions">Options de la transaction.</param>
        [Browsable(false)]
        public DataAccessSession(Lanlavik.Data.ConnectBase connection, TransactionScopeOption scopeOption, Lanlavik.Data.BusinessResult br, TransactionOptions transactionOptions)
            : base(connection, scopeOption, br, transactionOptions, Lanlavik.Data.ConnectionAccess.ReadWrite)
        { }

        #endregion

        /// <inheritdoc />
        protected override Lanlavik.Data.SqlClient.DataAccessExceptionHandlerBase CreateExceptionHandler()
        {
            // Each session gets its own handler, which declines every analysis.
            return new DataAccessExceptionHandler();
        }
    }
}
