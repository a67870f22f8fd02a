/*
 * Runs a SqlCommand while listening to the server messages on its connection, sorting them into
 * events and turning error-severity messages into one ExecutionMonitorException. Each Execute
 * method calls InitializeCommand before running the command and FinalizeCommand in a finally
 * block. InitializeCommand hooks SerializeInfoMessage to the connection's InfoMessage event and
 * forces FireInfoMessageEventOnUserErrors on. FinalizeCommand unhooks the handler, restores the
 * saved flag, and throws if any errors were gathered. SerializeInfoMessage passes each SqlError to
 * two handlers: one collects errors, the other raises Complete, PercentComplete, NextMedia or
 * Information according to the error number.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Lanlavik.Data.SqlClient
{
    public class ExecutionMonitor
    {
        /// <summary>
        /// Built by InitializeCommand with the detector first and the dispatcher second, and set to
        /// null by FinalizeCommand.
        /// </summary>
        private Collection<EventHandler<ServerMessageEventArgs>> _messageHandlers;
        /// <summary>
        /// Kept so the same delegate instance can be removed from InfoMessage in FinalizeCommand.
        /// </summary>
        private SqlInfoMessageEventHandler _sqlInfoMessageHandler;
        /// <summary>
        /// Holds the connection's own flag value from before the run, so FinalizeCommand can write
        /// it back.
        /// </summary>
        private Boolean _fireInfoMessageEventOnUserErrors;

        /// <summary>
        /// Holds errors with Class above 10 from the current run. InitializeCommand replaces it
        /// with an empty collection each time.
        /// </summary>
        public Collection<SqlError> SqlErrors { get; private set; }

        /// <summary>
        /// Set when message 3014 arrives; only the constructor sets it back to false.
        /// </summary>
        public Boolean ProcessCompleted { get; private set; }

        public event EventHandler<ServerMessageEventArgs> Complete;

        public event EventHandler<PercentCompleteEventArgs> PercentComplete;

        public event EventHandler<ServerMessageEventArgs> Information;

        public event EventHandler<ServerMessageEventArgs> NextMedia;

        /// <summary>
        /// Each SqlError gets its own ServerMessageEventArgs and is passed to the handlers in list
        /// order, so the error collector sees it before the dispatcher.
        /// </summary>
        private void SerializeInfoMessage(Object sender, SqlInfoMessageEventArgs e)
        {
            foreach (SqlError error in e.Errors)
            {
                ServerMessageEventArgs serverMessageEventArgs = new ServerMessageEventArgs(error);
                foreach (EventHandler<ServerMessageEventArgs> handler in _messageHandlers)
                {
                    if (handler != null)
                    {
                        handler(this, serverMessageEventArgs);
                    }
                }
            }
        }

        private void OnInfoMessage_DetectSqlError(Object sender, ServerMessageEventArgs e)
        {
            // Class is the message severity: above 10 counts as an error, while 10 and below, such
            // as progress messages, are only dispatched.
            if (e.SqlError != null && e.SqlError.Class > 10)
            {
                SqlErrors.Add(e.SqlError);
            }
        }

        private void OnInfoMessage_Dispatcher(Object sender, ServerMessageEventArgs e)
        {
            // Every message reaches this switch, including errors; any number not listed falls
            // through to Information.
            switch (e.SqlError.Number)
            {
                // BACKUP DATABASE successfully processed {0} pages in {1:#.###} seconds ({2:#.###} MB/sec).
                case 3014:
                    ProcessCompleted = true;
                    Complete?.Invoke(this, e);
                    break;
                // BACKUP DATABASE....<nn> percent processed.
                // EXAMPLE - BACKUP DATABASE sample_database TO DISK = 'c:\backups\fullsample_database.dat'
                case 3211:
                    // The percent value is parsed from the message text by
                    // PercentCompleteEventArgs.
                    PercentComplete?.Invoke(this, new PercentCompleteEventArgs(e.SqlError));
                    break;
                // These four numbers all raise NextMedia with the unchanged arguments.
                case 3247:
                case 3249:
                case 4027:
                case 4028:
                    NextMedia?.Invoke(this, e);
                    break;
                default:

                    Information?.Invoke(this, e);
                    break;
            }
        }

        private void InitializeCommand(SqlCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }
            // A fresh collection is created before the handler is hooked, so errors from an
            // earlier run are not carried over.
            SqlErrors = new Collection<SqlError>();
            _messageHandlers = new Collection<EventHandler<ServerMessageEventArgs>> {
                new EventHandler<ServerMessageEventArgs>(OnInfoMessage_DetectSqlError),
                new EventHandler<ServerMessageEventArgs>(OnInfoMessage_Dispatcher)
            };
            _sqlInfoMessageHandler = SerializeInfoMessage;
            // From here on, every message on this connection goes through SerializeInfoMessage
            // until FinalizeCommand removes the handler.
            command.Connection.InfoMessage += _sqlInfoMessageHandler;
            // The current value is saved before it is overwritten, so FinalizeCommand restores it
            // exactly.
            _fireInfoMessageEventOnUserErrors = command.Connection.FireInfoMessageEventOnUserErrors;
            // With the flag on, the connection reports user errors as InfoMessage events instead
            // of throwing. They land in SqlErrors and are thrown together at finalization.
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
                // The reader is null when the execute call itself threw, in which case only the
                // exception is passed on.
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
                throw new ArgumentNullException(nameof(command));
            }
            if (_sqlInfoMessageHandler != null)
            {
                command.Connection.InfoMessage -= _sqlInfoMessageHandler;
            }
            // The flag is restored before any throw below, so the connection goes back to its
            // earlier setting even when the run failed.
            command.Connection.FireInfoMessageEventOnUserErrors = _fireInfoMessageEventOnUserErrors;
            _fireInfoMessageEventOnUserErrors = false;
            if (_messageHandlers != null)
            {
                _messageHandlers.Clear();
                _messageHandlers = null;
            }
            // This throw happens inside the Execute methods' finally blocks. When errors were
            // gathered, it replaces a normal return value, and also any exception the command
            // itself threw.
            if (SqlErrors != null && SqlErrors.Count > 0)
            {
                ExecutionMonitorException ex = CreateException(SqlErrors, command.Connection.ServerVersion);
                if (ex != null)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Creates an exception that contains the passed collection of SqlErrors.
        /// </summary>
        /// <param name="errorCollection">Collection of SqlErrors.</param>
        /// <param name="serverVersion">The server version.</param>
        /// <returns>ExecutionMonitorException containing a collection of SqlErrors.</returns>
        private static ExecutionMonitorException CreateException(Collection<SqlError> errorCollection, string serverVersion)
        {
            // Returns null when there are no errors, which FinalizeCommand checks before throwing.
            if (errorCollection == null || errorCollection.Count < 1)
            {
                return null;
            }
            // Joins the messages with newlines; for example, errors "A" and "B" give "A" + NewLine
            // + "B".
            StringBuilder msgBuf = new StringBuilder();
            for (Int32 index = 0; index < errorCollection.Count; index++)
            {
                if (index > 0)
                {
                    msgBuf.Append(Environment.NewLine);
                }
                msgBuf.Append(errorCollection[index].Message);
            }
            // The first error's number becomes the event id in the exception's Data, next to the
            // server version.
            Int32 first = errorCollection[0].Number;
            ExecutionMonitorException exception = new ExecutionMonitorException(msgBuf.ToString(), errorCollection)
            {
                Data = { { "HelpLink.ProdName", "Microsoft SQL Server" }, { "HelpLink.ProdVer", serverVersion }, { "HelpLink.EvtSrc", "MSSQLServer" }, { "HelpLink.EvtID", first.ToString(CultureInfo.InvariantCulture) }, { "HelpLink.BaseHelpUrl", "http://go.microsoft.com/fwlink" }, { "HelpLink.LinkId", "20476" } }
            };
            return exception;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="Lanlavik.Data.SqlClient.ExecutionMonitor" /> class.
        /// </summary>
        public ExecutionMonitor()
        {
            _messageHandlers = null;
            _sqlInfoMessageHandler = null;
            _fireInfoMessageEventOnUserErrors = false;
            SqlErrors = null;
            ProcessCompleted = false;
            Complete = null;
            PercentComplete = null;
            Information = null;
        }

        /// <summary>
        /// Executes the command while monitoring the server messages.
        /// </summary>
        /// <param name="command">command object.</param>
        /// <returns>Integer indicating the number of rows affected.</returns>
        public Int32 ExecuteNonQuery(SqlCommand command)
        {
            // This call is outside the try, so a null command throws here and FinalizeCommand
            // never runs.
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
        /// Executes the command while monitoring the server messages.
        /// </summary>
        /// <param name="command">command object.</param>
        /// <returns>SqlDataReader object</returns>
        public SqlDataReader ExecuteReader(SqlCommand command)
        {
            InitializeCommand(command);
            SqlDataReader reader = null;
            try
            {
                // The reader is returned after FinalizeCommand has removed the handler, so
                // messages arriving while the caller reads rows are not monitored.
                reader = command.ExecuteReader();
                return reader;
            }
            finally
            {
                // The reader is passed along so it is disposed if finalization throws.
                FinalizeCommand(command, reader);
            }
        }

        /// <summary>
        /// Executes the command while monitoring the server messages.
        /// </summary>
        /// <param name="command">command object.</param>
        /// <param name="behavior">command behavior.</param>
        /// <returns>SqlDataReader object.</returns>
        public SqlDataReader ExecuteReader(SqlCommand command, CommandBehavior behavior)
        {
            InitializeCommand(command);
            SqlDataReader reader = null;
            try
            {
                // The behavior is passed to SqlCommand unchanged.
                reader = command.ExecuteReader(behavior);
                return reader;
            }
            finally
            {
                FinalizeCommand(command, reader);
            }
        }

        /// <summary>
        /// Executes the command while monitoring the server messages.
        /// </summary>
        /// <param name="command">command object.</param>
        /// <returns>Scalar value.</returns>
        public Object ExecuteScalar(SqlCommand command)
        {
            InitializeCommand(command);
            try
            {
                // If the command completes but errors were gathered, FinalizeCommand's exception
                // replaces the scalar result.
                return command.ExecuteScalar();
            }
            finally
            {
                FinalizeCommand(command);
            }
        }

        /// <summary>
        /// Executes the command while monitoring the server messages.
        /// </summary>
        /// <param name="command">command object.</param>
        /// <returns>XmlReader object.</returns>
        public XmlReader ExecuteXmlReader(SqlCommand command)
        {
            InitializeCommand(command);
            XmlReader xmlReader = null;
            try
            {
                // XmlReader is disposable, so it goes through the same dispose-on-error path as
                // SqlDataReader.
                xmlReader = command.ExecuteXmlReader();
                return xmlReader;
            }
            finally
            {
                FinalizeCommand(command, xmlReader);
            }
        }
    }
}
