namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Erreur SQL critique : elle est levée en <see cref="SqlCriticalException"/>.
    /// </summary>
    public class SqlCriticalError : SqlErrorBase
    {
        /// <summary>Initialise l'erreur critique de numéro donné.</summary>
        public SqlCriticalError(int number) : base(number) { }
    }
}
