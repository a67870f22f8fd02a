using System;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Erreur SQL Server dont l'application ne peut se remettre.
    /// </summary>
    [Serializable]
    public class SqlCriticalException : Exception
    {
        /// <summary>Initialise l'exception.</summary>
        public SqlCriticalException(string message, Exception innerException) : base(message, innerException) { }
    }
}
