using System;
using System.Data.SqlClient;
using Lanlavik.Data;
using Lanlavik.Diagnostics;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Classe qui pilote l'execution d'une commande SQL
    /// </summary>
    public class ExtendedSqlCommand : IDisposable
    {
        #region Champs privées
        private ConnectBase _connect = null;
        private SqlCommand _cmd = null;
        private BusinessResult _br = null;
        private ExtendedSqlCommandErrorHandler _commandErrorHandler = null;
        /// <summary>
        /// True only when the caller supplied the connection; Dispose then leaves that connection
        /// open for the caller.
        /// </summary>
        private readonly bool _useExistingConnexion = false;
        #endregion

        #region Constructeurs
        /// <summary>
        /// Constructeur public de la classe
        /// </summary>
        public ExtendedSqlCommand() : this(null, null) { }

        /// <summary>
        /// Constructeur public de la classe
        /// </summary>
        /// <param name="br">Résultat métier</param>
        public ExtendedSqlCommand(BusinessResult br) : this(null,br) {}

        /// <summary>
        /// Constructeur public de la classe
        /// </summary>
        /// <param name="conn">Objet de connexion ConnectBase</param>
        public ExtendedSqlCommand(ConnectBase conn) : this(conn, null) {}

        /// <summary>
        /// Constructeur public de la classe
        /// </summary>
        /// <param name="conn">Objet de connexion ConnectBase</param>
        /// <param name="br">Résultat métier</param>
        public ExtendedSqlCommand(ConnectBase conn, BusinessResult br)
        {
            if (conn != null)
            {
                _connect = conn;
                _useExistingConnexion = true; // does not need to dispose the connection
            }
            else
            {
                // Without a given connection, a default ConnectBase is created; this command owns
                // it and disposes of it.
                _connect = new ConnectBase(string.Empty, string.Empty, string.Empty, ConnectionType.Default);
            }

            _cmd = _connect.CreateSqlCommand(string.Empty);
            _br = br;
        }
        #endregion

        #region Propriétés publiques
        /// <summary>
        /// Propriété pour accéder à la valeur d'objet métier
        /// </summary>
        public BusinessResult BusinessResult
        {
            get { return _br; }
            set { _br = value; }
        }

        /// <summary>
        /// Propriété pour accéder à la valeur de la commande SQL à executer
        /// </summary>
        public string CommandText
        {
            get { return _cmd.CommandText; }
            set { _cmd.CommandText = value; }
        }

        /// <summary>
        /// Propriété pour accéder au type de la commande SQL
        /// </summary>
        public System.Data.CommandType Type
        {
            get { return _cmd.CommandType; }
            set { _cmd.CommandType = value; }
        }

        /// <summary>
        /// Propriété pour accéder à la valeur d'objet de connexion ConnectBase
        /// </summary>
        public ConnectBase Connection
        {
            get { return _connect; }
        }

        /// <summary>
        /// Définition du gestionnaire d'erreur
        /// </summary>
        public ExtendedSqlCommandErrorHandler CommandErrorHandler
        {
            get { return _commandErrorHandler; }
            set { _commandErrorHandler = value; }
        }
        #endregion

        #region Méthodes publiques
        /// <summary>
        /// Méthode qui ajoute le paramètre à la commande SQL
        /// </summary>
        /// <param name="name">Nom du paramètre</param>
        /// <param name="value">Valeur du paramètre</param>
        public void SetParam(string name, object value)
        {
            if (value == null)
            {
                // A null value is sent as DBNull; AddWithValue on its own would not send a value
                // for null. The name is prefixed with "@", so callers pass the bare name.
                _cmd.Parameters.AddWithValue("@" + name, System.DBNull.Value);
            }
            else
            {
                _cmd.Parameters.AddWithValue("@" + name, value);
            }
        }

        /// <summary>
        /// Méthode qui ajoute le paramètre à la commande SQL
        /// </summary>
        /// <param name="param"> objet SqlParameter</param>
        public void SetParam(SqlParameter param)
        {
            _cmd.Parameters.Add(param);
        }

        /// <summary>
        /// Méthode qui permet de vider la collection des paramètres de la commande SQL
        /// </summary>
        public void ClearParams()
        {
            _cmd.Parameters.Clear();
        }

        /// <summary>
        /// Execution de la commande SQL non default
        /// </summary>
        /// <returns>Un entier pour le nombre d'éléments modifiés par l'exécution de la requête SQL</returns>
        public int ExecuteNonQuery()
        {
            object result = Execute(SqlOperation.NonQuery);
            if (result != null)
            {
                // Any non-null result here comes from ExecuteNonQuery; -1 is only returned when an
                // error was handled and no result was set.
                return (int)result;
            }
            return -1;
        }

        /// <summary>
        /// Execution de la commande SQL en SqlOperation.Reader
        /// </summary>
        /// <returns>Un DataReader pour contenir un flux de données en lecture</returns>
        public SqlDataReader ExecuteReader()
        {
            SqlDataReader result;
            result = (SqlDataReader)Execute(SqlOperation.Reader);
            return result;
        }

        /// <summary>
        /// Execution de la commande SQL en SqlOperation.Scalar
        /// </summary>
        /// <returns>La première valeur de la première colonne du résultat de la requête</returns>
        public object ExecuteScalar()
        {
            return Execute(SqlOperation.Scalar);
        }

        /// <summary>
        /// Méthode pour libérer les ressources
        /// </summary>
        public void Dispose()
        {
            if (_cmd != null)
            {
                _cmd.Dispose();
            }
            if ((_connect != null) && (!_useExistingConnexion))
            {
                _connect.Dispose();
            }
        }
        #endregion

        #region Méthodes privées
        private object Execute(SqlOperation op)
        {
            object result = null;
            try
            {
                // Opens the connection only when it is closed, and never closes it afterwards, so
                // a borrowed connection keeps the state the caller gave it.
                if (_connect.CurrentConnection.State == System.Data.ConnectionState.Closed)
                {
                    _connect.Open();
                }

                switch (op)
                {
                    case SqlOperation.Reader:
                        result = _cmd.ExecuteReader();
                        break;
                    case SqlOperation.Scalar:
                        result = _cmd.ExecuteScalar();
                        break;
                    default:
                        result = _cmd.ExecuteNonQuery();
                        break;
                }
            }
            catch (SqlException se)
            {
                // A SqlException is handled only when both a BusinessResult and a handler are set.
                // In that case it is swallowed and the method returns null, so ExecuteReader
                // returns null and ExecuteNonQuery returns -1.
                if (_br != null)
                {
                    SqlExceptionHandler eh = SqlExceptionHandler.Analyze(se, _br);
                    if (_commandErrorHandler != null)
                    {
                        // The handler receives the analysed result and decides what follows;
                        // nothing is rethrown after it runs.
                        _commandErrorHandler(eh, _br);
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }

            return result;
        }
        #endregion
    }
}
