using System;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Erreur d'accès à un fichier du serveur SQL par ses procédures.
    /// </summary>
    [Serializable]
    public class FileStreamThroughSqlServerException : Exception
    {
        /// <summary>Initialise l'exception.</summary>
        public FileStreamThroughSqlServerException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>Initialise l'exception depuis une erreur .NET levée dans le serveur : son type et son message.</summary>
        public FileStreamThroughSqlServerException(string serverExceptionType, string message) : base(message)
        {
            ServerExceptionType = serverExceptionType;
        }

        /// <summary>Type de l'exception levée dans le serveur.</summary>
        public string ServerExceptionType { get; private set; }
    }
}
