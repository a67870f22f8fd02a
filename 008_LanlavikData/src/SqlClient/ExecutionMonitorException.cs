using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Classe d'exception propre à l'execution d'un SQL
    /// </summary>
    [Serializable]
    public class ExecutionMonitorException : DbException
    {
        #region Propriétés publiques
        /// <summary>
        /// Get access pour trouver tous les SqlError levé lors d'exécution SQL
        /// </summary>
        public Collection<SqlError> SqlErrors
        {
            get
            {
                // Built lazily so that the properties below never see null, even when an exception
                // is made without errors.
                if (_sqlErrors == null)
                {
                    _sqlErrors = new Collection<SqlError>();
                }

                return _sqlErrors;
            }
        }

        /// <summary>
        /// Get accesr à la dernière class d'erreur levé
        /// </summary>
        public byte Class
        {
            get
            {
                // Reads the first error, not the last, despite the summaries; it returns 0 when
                // the collection is empty.
                return SqlErrors.Count < 1 ? ((byte)0) : SqlErrors[0].Class;
            }
        }

        /// <summary>
        /// Get accés à la denière ligne d'erreur levé
        /// </summary>
        public int LineNumber
        {
            get
            {
                return SqlErrors.Count < 1 ? 0 : SqlErrors[0].LineNumber;
            }
        }

        /// <summary>
        /// Get accés au dernier numero d'erreur levé
        /// </summary>
        public int Number
        {
            get
            {
                return SqlErrors.Count < 1 ? 0 : SqlErrors[0].Number;
            }
        }

        /// <summary>
        /// Get accé à la dernière procédure qui a levé une exception
        /// </summary>
        public string Procedure
        {
            get
            {
                return SqlErrors.Count < 1 ? string.Empty : SqlErrors[0].Procedure;
            }
        }

        /// <summary>
        /// Get accès au nom du Serveur 
        /// </summary>
        public string Server
        {
            get
            {
                return SqlErrors.Count < 1 ? string.Empty : SqlErrors[0].Server;
            }
        }

        /// <summary>
        /// Get accès au dernier state d'erreur levée lors d'execution Sql
        /// </summary>
        public byte State
        {
            get
            {
                return SqlErrors.Count < 1 ? ((byte)0) : SqlErrors[0].State;
            }
        }

        /// <summary>
        /// Get accès à l'objet qui a levé une exception
        /// </summary>
        public override string Source
        {
            get
            {
                return SqlErrors.Count < 1 ? string.Empty : SqlErrors[0].Source;
            }
        }

        #endregion

        #region Champs privées
        private Collection<SqlError> _sqlErrors;
        #endregion

        #region Constructeurs
        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        public ExecutionMonitorException()
            : this(string.Empty, (Exception)null)
        {
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="message">Le message d'erreur</param>
        public ExecutionMonitorException(string message)
            : this(message, (Exception)null)
        {
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="message">Le message d'erreur</param>
        /// <param name="innerException">L'exception initiale</param>
        public ExecutionMonitorException(string message, Exception innerException)
            : base(message, innerException)
        {
            // Uses the same HResult as SqlException, so code that checks the HResult treats both
            // exceptions the same way.
            HResult = unchecked((int)0x80131904);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="message">Le message d'erreur</param>
        /// <param name="errorCollection">Une collection d'erreurs</param>
        public ExecutionMonitorException(string message, Collection<SqlError> errorCollection)
            : base(message)
        {
            HResult = unchecked((int)0x80131904);
            _sqlErrors = errorCollection;
        }

        /// <summary>
        /// Constructeur protégé de la classe
        /// </summary>
        /// <param name="si">Informations de l'objet</param>
        /// <param name="sc">Contexte de sérialisation</param>
        protected ExecutionMonitorException(SerializationInfo si, StreamingContext sc)
            : base(si, sc)
        {
            HResult = unchecked((int)0x80131904);
            // Reads back the "Errors" entry written by GetObjectData; the key names must stay the
            // same on both sides.
            _sqlErrors = (Collection<SqlError>)si.GetValue("Errors", typeof(Collection<SqlError>));
        }
        #endregion

        #region Méthodes publiques
        /// <summary>
        /// Ajoute des informations de l'objet au contexte de la sérialisation
        /// </summary>
        /// <param name="info">Informations de serialisation</param>
        /// <param name="context">Contexte de sérialisation</param>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("Errors", _sqlErrors, typeof(SqlErrorCollection));
            base.GetObjectData(info, context);
        }
        #endregion
    }
}
