namespace Lanlavik.ServiceModel
{
    using System.Collections.ObjectModel;
    using Lanlavik.Data;
    using Lanlavik.Data.SqlClient;

    /// <summary>
    /// Recueille les requetes sql éxecutées.
    /// </summary>
    internal class SqlQueriesListenerForCurrentOperation
    {
        /// <summary>
        /// List of SqlQuery
        /// </summary>
        internal Collection<SqlQuery> _sqlQueries = new Collection<SqlQuery>();

        /// <summary>
        /// Liste des SQL éxecutées
        /// </summary>
        internal Collection<SqlQuery> SqlQueries
        {
            get
            {
                return _sqlQueries;
            }
        }

        /// <summary>
        /// Permet de démarrer le recueil des requetes sql éxecutées
        /// </summary>
        public void StartCollectingSqlQueries()
        {
            // The handler is static; a second start without a stop adds it twice and each query is
            // then recorded twice.
            DataAccessCommand.SqlCommandExecuted += DataAccessCommand_SqlCommandExecuted;
        }

        /// <summary>
        /// Permet de stopper les requetes sql éxecutées
        /// </summary>
        public void StopCollectingSqlQueries()
        {
            DataAccessCommand.SqlCommandExecuted -= DataAccessCommand_SqlCommandExecuted;
        }

        /// <summary>
        /// Handles the SqlCommandExecuted event of the DataAccessCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SqlCommandExecutedEventArgs"/> instance containing the event data.</param>
        private void DataAccessCommand_SqlCommandExecuted(object sender, SqlCommandExecutedEventArgs e)
        {
            // The collection is not synchronised, so queries from several threads need outside
            // ordering.
            SqlQueries.Add(e.SqlQuery);
        }
    }
}
