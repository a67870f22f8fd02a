using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Xml;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Classe de monitorage d'excécution de commande SQL
    /// </summary>
    public class ExecutionMonitor
    {
        #region Propriétés publiques
        /// <summary>
        /// Get access to the sqlerrors collection for inspection
        /// </summary>
        public Collection<SqlError> SqlErrors { get; private set; }

        /// <summary>
        /// Get access to a boolean to know si le process est terminée
        /// </summary>
        public bool ProcessCompleted { get; private set; }
        #endregion

        #region Champ privées
        /// <summary>
        /// These fields are rebuilt by InitializeCommand and released by FinalizeCommand, so an
        /// instance monitors one command at a time.
        /// </summary>
        private Collection<System.EventHandler<ServerMessageEventArgs>> _messageHandlers;
        private SqlInfoMessageEventHandler _sqlInfoMessageHandler;
        /// <summary>
        /// Holds the connection's previous FireInfoMessageEventOnUserErrors value so that it can be
        /// put back once the command ends.
        /// </summary>
        private bool _fireInfoMessageEventOnUserErrors;
        #endregion

        #region Evênement
        /// <summary>
        /// Evênement lever lors de la terminaison d'un process
        /// </summary>
        public event EventHandler<ServerMessageEventArgs> Complete;

        /// <summary>
        /// Evênement lever lors du changement de pourcentage dans un process
        /// </summary>
        public event EventHandler<PercentCompleteEventArgs> PercentComplete;

        /// <summary>
        /// Evênement lever lors d'une information non géré dans un process
        /// </summary>
        public event EventHandler<ServerMessageEventArgs> Information;

        /// <summary>
        /// Evênement lever lors d'un changement de media sur un process
        /// </summary>
        public event EventHandler<ServerMessageEventArgs> NextMedia;
        #endregion

        #region Méthodes publiques
        /// <summary>
        /// Constructeur public de la classe
        /// </summary>
        public ExecutionMonitor()
        {
            // Starts every field and event cleared; ProcessCompleted stays false until message
            // 3014 arrives.
            InitializeDataSet();
        }

        /// <summary>
        /// Execute non query s'appuie sur la méthode de la SqlCommand mais permet de monitorer l'execution
        /// </summary>
        /// <param name="command">SqlCommand à excuter</param>
        /// <returns>Un entier non signé</returns>
        /// <exception cref="ExecutionMonitorException">Si une erreur est levée</exception>
        public int ExecuteNonQuery(SqlCommand command)
        {
            // Handlers are attached before the call and detached in the finally block, so that
            // they never stay on a shared connection. Errors gathered during the run are thrown
            // from FinalizeCommand as an ExecutionMonitorException.
            InitializeCommand(command);
            try
            {
                return command.ExecuteNonQuery();
            }
            finally
            {
                FinalizeCommand(command);
            }
        }

        /// <summary>
        /// Execute reader s'appuie sur la méthode de la SqlCommand mais permet de monitorer l'execution
        /// </summary>
        /// <param name="command">SqlCommand à excuter</param>
        /// <returns>Un SqlDataReader</returns>
        /// <exception cref="ExecutionMonitorException">Si une erreur est levée</exception>
        public SqlDataReader ExecuteReader(SqlCommand command)
        {
            // For a reader, FinalizeCommand runs as soon as ExecuteReader returns, so messages
            // raised later while rows are read are no longer captured.
            InitializeCommand(command);
            SqlDataReader reader = null;
            try
            {
                reader = command.ExecuteReader();
                return reader;
            }
            finally
            {
                FinalizeCommand(command, reader);
            }
        }

        /// <summary>
        /// Execute reader s'appuie sur la méthode de la SqlCommand mais permet de monitorer l'execution
        /// </summary>
        /// <param name="command">SqlCommand à excuter</param>
        /// <param name="behavior">Data reader behavior</param>
        /// <returns>Un SqlDataReader</returns>
        /// <exception cref="ExecutionMonitorException">Si une erreur est levée</exception>
        public SqlDataReader ExecuteReader(SqlCommand command, CommandBehavior behavior)
        {
            InitializeCommand(command);
            SqlDataReader reader = null;
            try
            {
                reader = command.ExecuteReader(behavior);
                return reader;
            }
            finally
            {
                FinalizeCommand(command, reader);
            }
        }

        /// <summary>
        /// Execute scalar s'appuie sur la méthode de la SqlCommand mais permet de monitorer l'execution
        /// </summary>
        /// <param name="command">SqlCommand à excuter</param>
        /// <returns>Un object</returns>
        /// <exception cref="ExecutionMonitorException">Si une erreur est levée</exception>
        public object ExecuteScalar(SqlCommand command)
        {
            InitializeCommand(command);
            try
            {
                return command.ExecuteScalar();
            }
            finally
            {
                FinalizeCommand(command);
            }
        }
        /// <summary>
        /// Execute Xml Reader s'appuie sur la méthode de la SqlCommand mais permet de monitorer l'execution
        /// </summary>
        /// <param name="command">SqlCommand à excuter</param>
        /// <returns>Un XmlReader</returns>
        /// <exception cref="ExecutionMonitorException">Si une erreur est levée</exception>
        public XmlReader ExecuteXmlReader(SqlCommand command)
        {
            InitializeCommand(command);
            XmlReader xmlReader = null;
            try
            {
                xmlReader = command.ExecuteXmlReader();
                return xmlReader;
            }
            finally
            {
                FinalizeCommand(command, xmlReader);
            }
        }
        #endregion

        #region Méthodes privées
        private void InitializeDataSet()
        {
            // Sets each field and event to null; InitializeCommand rebuilds the collections before
            // any use.
            _messageHandlers = null;
            _sqlInfoMessageHandler = null;
            _fireInfoMessageEventOnUserErrors = false;
            SqlErrors = null;
            ProcessCompleted = false;

            Complete = null;
            PercentComplete = null;
            Information = null;
        }

        private void SerializeInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // One InfoMessage event can carry several SqlError entries; each entry is passed to
            // every handler on its own.
            foreach (SqlError messageSql in e.Errors)
            {
                ServerMessageEventArgs msgArgs = new ServerMessageEventArgs(messageSql);

                // The order of the list matters: error detection runs before the dispatcher, so an
                // error is already recorded when the events are raised.
                foreach (EventHandler<ServerMessageEventArgs> handler in _messageHandlers)
                {
                    if (handler != null)
                    {
                        handler(this, msgArgs);
                    }
                }
            }
        }

        private void OnInfoMessage_DetectSqlError(object sender, ServerMessageEventArgs e)
        {
            // Severity 10 and below is informational only; anything above 10 counts as an error.
            // Because FireInfoMessageEventOnUserErrors is set, such errors reach this handler
            // instead of throwing during execution.
            if ((e.SqlError != null) && (e.SqlError.Class > 10))
            {
                SqlErrors.Add(e.SqlError);
            }
        }

        private void OnInfoMessage_Dispatcher(object sender, ServerMessageEventArgs e)
        {
            // Every message, errors included, also goes through this dispatch; any number not
            // listed here raises Information.
            switch (e.SqlError.Number)
            {
                // Complete - BACKUP, RESTORE, VERIFY, and DBCC commands
                case 3014:
                    {
                        // Set before the event is raised, so Complete handlers already see
                        // ProcessCompleted as true.
                        ProcessCompleted = true;

                        if (Complete != null)
                        {
                            Complete(this, e);
                        }
                    }
                    break;

                // PercentComplete - BACKUP DATABASE, RESTORE DATABASE
                case 3211:
                    {
                        if (PercentComplete != null)
                        {
                            // PercentCompleteEventArgs builds its value from the SqlError of
                            // message 3211.
                            PercentComplete(this, new PercentCompleteEventArgs(e.SqlError));
                        }
                    }
                    break;

                // Next media - BACKUP DATABASE, RESTORE DATABASE
                case 4027:      // Informational, restart.
                case 4028:
                case 3247:      // New media set.
                case 3249:      // New media set
                    {
                        if (NextMedia != null)
                        {
                            NextMedia(this, e);
                        }
                    }
                    break;

                // Information
                default:
                    {
                        if (Information != null)
                        {
                            Information(this, e);
                        }
                    }
                    break;
            }
        }

        private void InitializeCommand(SqlCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // A new collection for each command, so errors from an earlier run never leak into the
            // next exception.
            SqlErrors = new Collection<SqlError>();

            _messageHandlers = new Collection<EventHandler<ServerMessageEventArgs>>();
            _messageHandlers.Add(OnInfoMessage_DetectSqlError);
            _messageHandlers.Add(OnInfoMessage_Dispatcher);

            _sqlInfoMessageHandler = SerializeInfoMessage;
            // The delegate is kept in a field so that exactly the same instance can be removed
            // from the connection later.
            command.Connection.InfoMessage += _sqlInfoMessageHandler;

            _fireInfoMessageEventOnUserErrors = command.Connection.FireInfoMessageEventOnUserErrors;

            // With this set, user errors arrive as InfoMessage events and do not throw while
            // executing; FinalizeCommand is then the only place that raises them.
            command.Connection.FireInfoMessageEventOnUserErrors = true;
        }

        /// <summary>
        /// Finalizes the command of a reader; when that throws, the reader, if any, is closed before
        /// the exception goes on, so its connection is not left busy.
        /// </summary>
        private void FinalizeCommand(SqlCommand command, IDisposable reader)
        {
            try
            {
                FinalizeCommand(command);
            }
            catch
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
                throw;
            }
        }

        private void FinalizeCommand(SqlCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (_sqlInfoMessageHandler != null)
            {
                // The handler is detached before the flag is restored, so no message arrives once
                // cleanup has begun.
                command.Connection.InfoMessage -= _sqlInfoMessageHandler;
            }

            command.Connection.FireInfoMessageEventOnUserErrors = _fireInfoMessageEventOnUserErrors;
            _fireInfoMessageEventOnUserErrors = false;


            if (_messageHandlers != null)
            {
                _messageHandlers.Clear();
                _messageHandlers = null;
            }

            // When the command itself throws, this code still runs in the finally block, and a
            // throw here replaces the original exception.
            if ((SqlErrors != null) && (SqlErrors.Count > 0))
            {
                ExecutionMonitorException errorCollectionException = CreateException(SqlErrors, command.Connection.ServerVersion);

                if (errorCollectionException != null)
                {
                    throw errorCollectionException;
                }
            }
        }

        /// <summary>
        /// Joins the messages with line breaks; the event id comes from the first error. Returns
        /// null for a null or empty collection.
        /// </summary>
        private static ExecutionMonitorException CreateException(Collection<SqlError> errorCollection, string serverVersion)
        {
            if ((errorCollection != null) && (errorCollection.Count >= 1))
            {
                System.Text.StringBuilder errorMessages = new System.Text.StringBuilder();

                for (int i = 0; i < errorCollection.Count; i++)
                {
                    if (i > 0)
                    {
                        errorMessages.Append(Environment.NewLine);
                    }
                    errorMessages.Append(errorCollection[i].Message);
                }
                ExecutionMonitorException errorCollectionException = new ExecutionMonitorException(errorMessages.ToString(), errorCollection);
                // These Data keys follow the HelpLink layout used by SqlException.
                errorCollectionException.Data.Add("HelpLink.ProdName", "Microsoft SQL Server");
                errorCollectionException.Data.Add("HelpLink.ProdVer", serverVersion);
                errorCollectionException.Data.Add("HelpLink.EvtSrc", "MSSQLServer");
                errorCollectionException.Data.Add("HelpLink.EvtID", errorCollection[0].Number.ToString(CultureInfo.InvariantCulture));
                errorCollectionException.Data.Add("HelpLink.BaseHelpUrl", "http://go.microsoft.com/fwlink");
                errorCollectionException.Data.Add("HelpLink.LinkId", "20476");

                return errorCollectionException;
            }

            return null;
        }
        #endregion
    }
}
