using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Exception utilisé lorsqu'il y a une erreur de connexion à la base de données
    /// </summary>
    [Serializable()]
    public class DBConnectionException : Exception
    {

        #region Constructors

        /// <summary>
        /// Constructeur de l'exception DBConnectionException
        /// </summary>
        public DBConnectionException()
            : base()
        {
        }

        /// <summary>
        /// Constructeur de l'exception DBConnectionException
        /// </summary>
        /// <param name="message">Message d'erreur</param>
        public DBConnectionException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructeur de l'exception DBConnectionException
        /// </summary>
        /// <param name="message">Message d'erreur</param>
        /// <param name="innerException">Erreur interne</param>
        public DBConnectionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion

    }
}
