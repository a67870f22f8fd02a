using System;
using System.Transactions;

namespace Lanlavik.Data
{
    /// <summary>	
    /// Permet de générer des <see cref="TransactionScope"/> permettant de porter une transaction distribuée sur plusieurs bases de données
    /// </summary>
    /// <remarks>
    /// Il est recommandé d'utiliser des <c>using</c> pour que le <see cref="TransactionScope"/> se termine en appelant automatiquement <see cref="IDisposable.Dispose"/>
    /// </remarks>
    public static class TransactionScopeHelper
    {
        #region GetNewTransactionScope
        /// <summary>
        /// Retourne un nouvel élément <see cref="TransactionScope"/>
        /// </summary>
        /// <returns>Nouveau <see cref="TransactionScope"/></returns>
        public static TransactionScope GetNewTransactionScope()
        {
            return GetNewTransactionScope(ConnectionAccess.ReadWrite);
        }

        /// <summary>
        /// Retourne un nouvel élément <see cref="TransactionScope"/>
        /// </summary>
        /// <param name="access">Point d'entrée de la solution Web</param>
        /// <returns>Nouveau <see cref="TransactionScope"/></returns>
        internal static TransactionScope GetNewTransactionScope(ConnectionAccess access = ConnectionAccess.ReadWrite)
        {
            //on force ReadWrite pour le point d'entrée de la solution Web
            access = ConnectionAccess.ReadWrite;
            // Defaults to ReadCommitted instead of the Serializable level a bare TransactionScope
            // would use.
            TransactionOptions defaultOptions = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };

            // The scope is created before the access check, so on failure it must be disposed here
            // or it would stay as the ambient transaction.
            TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, defaultOptions);

            try
            {
                // The access argument was overwritten just above, so the check always runs with
                // ReadWrite whatever the caller passed.
                ConnectionAccessHelper.CheckConnectionAccess(access);
            }
            catch (TransactionException)
            {
                // si une erreur en lecture seule est detectée, fermer le scope avant de continuer
                scope.Dispose();
                // Rethrows with the original stack trace after the scope is closed; only
                // TransactionException is caught, so any other exception leaves the scope
                // undisposed.
                throw;
            }

            // The caller owns the returned scope and must dispose it, typically in a using block.
            return scope;
        }
        #endregion

        #region GetNewTransactionScope(TransactionOptions)
        /// <summary>
        /// Retourne un nouvel élément <see cref="TransactionScope"/> utilisant des <see cref="TransactionOptions"/>
        /// </summary>
        /// <param name="options">Options permettant de spécifier le niveau d'isolation et un timeout optionnel pour une transaction.</param>
        /// <returns>Instance du <see cref="TransactionScope"/></returns>
        public static TransactionScope GetNewTransactionScope(TransactionOptions options)
        {
            return GetNewTransactionScope(options, ConnectionAccess.ReadWrite);
        }

        /// <summary>
        /// Retourne un nouvel élément <see cref="TransactionScope"/> utilisant des <see cref="TransactionOptions"/>
        /// </summary>
        /// <param name="options">Options permettant de spécifier le niveau d'isolation et un timeout optionnel pour une transaction.</param>
        /// <param name="access">Point d'entrée de la solution Web</param>
        /// <returns>Instance du <see cref="TransactionScope"/></returns>
        internal static TransactionScope GetNewTransactionScope(TransactionOptions options, ConnectionAccess access = ConnectionAccess.ReadWrite)
        {
            //on force ReadWrite pour le point d'entrée de la solution Web
            access = ConnectionAccess.ReadWrite;
            // The caller's options are used as given, including their isolation level and timeout.
            TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, options);

            try
            {
                ConnectionAccessHelper.CheckConnectionAccess(access);
            }
            catch (TransactionException)
            {
                // si une erreur en lecture seule est detectée, fermer le scope avant de continuer
                scope.Dispose();
                throw;
            }

            return scope;
        }
        #endregion

        #region GetNewTransactionScope(TransactionScopeOption)
        /// <summary>
        /// Retourne un nouvel élément <see cref="TransactionScope"/> utilisant des <see cref="TransactionScopeOption"/>
        /// </summary>
        /// <param name="transactionScopeOption">Valeur de l'enum <see cref="TransactionScopeOption"/> pour spécifier le comportement de l'instance du scope de transaction par rapport à l'existence ou l'absence d'une transaction ambiante.</param>
        public static TransactionScope GetNewTransactionScope(TransactionScopeOption transactionScopeOption)
        {
            return GetNewTransactionScope(transactionScopeOption, ConnectionAccess.ReadWrite);
        }

        /// <summary>
        /// Retourne un nouvel élément <see cref="TransactionScope"/> utilisant des <see cref="TransactionScopeOption"/>
        /// </summary>
        /// <param name="transactionScopeOption">Valeur de l'enum <see cref="TransactionScopeOption"/> pour spécifier le comportement de l'instance du scope de transaction par rapport à l'existence ou l'absence d'une transaction ambiante.</param>
        /// <param name="access">Point d'entrée de la solution Web</param>
        internal static TransactionScope GetNewTransactionScope(TransactionScopeOption transactionScopeOption, ConnectionAccess access = ConnectionAccess.ReadWrite)
        {
            //on force ReadWrite pour le point d'entrée de la solution Web
            access = ConnectionAccess.ReadWrite;
            TransactionOptions defaultOptions = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };

            // The scope option (Required, RequiresNew, Suppress) is the caller's; the isolation
            // level is still forced to ReadCommitted.
            TransactionScope scope = new TransactionScope(transactionScopeOption, defaultOptions);

            try
            {
                ConnectionAccessHelper.CheckConnectionAccess(access);
            }
            catch (TransactionException)
            {
                // si une erreur en lecture seule est detectée, fermer le scope avant de continuer
                scope.Dispose();
                throw;
            }

            return scope;
        }
        #endregion

        #region GetNewTransactionScope(TransactionScopeOption, TransactionOptions)
        /// <summary>
        /// Retourne un nouvel élément <see cref="TransactionScope"/> utilisant des <see cref="TransactionScopeOption"/> et des <see cref="TransactionOptions"/>
        /// </summary>
        /// <param name="transactionScopeOption">Valeur de l'enum <see cref="TransactionScopeOption"/> pour spécifier le comportement de l'instance du scope de transaction par rapport à l'existence ou l'absence d'une transaction ambiante.</param>
        /// <param name="options">Options permettant de spécifier le niveau d'isolation et un timeout optionnel pour une transaction.</param>
        public static TransactionScope GetNewTransactionScope(TransactionScopeOption transactionScopeOption, TransactionOptions options)
        {
            return GetNewTransactionScope(transactionScopeOption, options, ConnectionAccess.ReadWrite);
        }

        /// <summary>
        /// Retourne un nouvel élément <see cref="TransactionScope"/> utilisant des <see cref="TransactionScopeOption"/> et des <see cref="TransactionOptions"/>
        /// </summary>
        /// <param name="transactionScopeOption">Valeur de l'enum <see cref="TransactionScopeOption"/> pour spécifier le comportement de l'instance du scope de transaction par rapport à l'existence ou l'absence d'une transaction ambiante.</param>
        /// <param name="options">Options permettant de spécifier le niveau d'isolation et un timeout optionnel pour une transaction.</param>
        /// <param name="access">Point d'entrée de la solution Web</param>
        internal static TransactionScope GetNewTransactionScope(TransactionScopeOption transactionScopeOption, TransactionOptions options, ConnectionAccess access = ConnectionAccess.ReadWrite)
        {
            //on force ReadWrite pour le point d'entrée de la solution Web
            access = ConnectionAccess.ReadWrite;
            // Both the scope option and the options come from the caller; only the access check is
            // fixed.
            TransactionScope scope = new TransactionScope(transactionScopeOption, options);

            try
            {
                ConnectionAccessHelper.CheckConnectionAccess(access);
            }
            catch (TransactionException)
            {
                // si une erreur en lecture seule est detectée, fermer le scope avant de continuer
                scope.Dispose();
                throw;
            }

            return scope;
        }
        #endregion
    }
}
