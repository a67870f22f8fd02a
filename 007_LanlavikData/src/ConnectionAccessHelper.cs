using Lanlavik.Configuration;
using System;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Transactions;

namespace Lanlavik.Data
{
    /// <summary>
    /// classe contenant les methodes statiques pour la gestion des connexion SQLServer
    /// </summary>
    internal class ConnectionAccessHelper
    {

        /// <summary> 
        /// Le mode de charge du programme (Cohérence avec le fichier de configuration)
        /// </summary>
        internal static WorkLoadMode WorkLoadMode
        {
            get
            {
                if (!_workLoadMode.HasValue)
                {
                    // Parsed only on first read and ignoring case. An unknown or null setting
                    // makes Enum.Parse throw, which leaves the field null, so the next read tries
                    // the configuration again.
                    _workLoadMode = (WorkLoadMode)System.Enum.Parse(typeof(WorkLoadMode), SetupParameters.Default.Service.DBConnectionWorkLoadMode, true);
                }

                return _workLoadMode.Value;
            }
            set
            {
                // An assigned value replaces the configured one, and the configuration is never
                // read after that.
                _workLoadMode = value;
            }
        }

        /// <summary>
        /// Verification des acces en écriture par rapport au mode de la base (readonly ou readwrite)
        /// </summary>
        /// <param name="requiredAccess"></param>
        /// <returns></returns>
        internal static ConnectionAccess CheckConnectionAccess(ConnectionAccess requiredAccess)
        {
            return requiredAccess;
        }

        /// <summary>
        /// Droit d'accés au niveau de la transaction courante
        /// </summary>
        internal static Data.ConnectionAccess CurrentAccess
        {
            get
            {
                if (System.Transactions.Transaction.Current != null)
                {
                    ConnectionAccess currentAccess;
                    // Rights are keyed by the local transaction identifier, so nested scopes
                    // sharing one transaction share its recorded access.
                    if (_transactionList.TryGetValue(Transaction.Current.TransactionInformation.LocalIdentifier, out currentAccess))
                    {
                        return currentAccess;
                    }
                    else
                    {
                        // Pas de droit enregistré pour cette transaction (ne devrait pas arriver)
                        return ConnectionAccess.ReadWrite;
                    }
                }
                else
                {
                    // pas de Transaction courante => on a les droits en écriture
                    return ConnectionAccess.ReadWrite;
                }
            }
        }

        #region private fields

        /// <summary>
        /// Shared by all threads, hence the concurrent dictionary.
        /// </summary>
        private static ConcurrentDictionary<string, ConnectionAccess> _transactionList = new ConcurrentDictionary<string, ConnectionAccess>();
        /// <summary>
        /// Null means the configuration has not been read yet.
        /// </summary>
        private static WorkLoadMode? _workLoadMode = null;
        #endregion

    }
}
