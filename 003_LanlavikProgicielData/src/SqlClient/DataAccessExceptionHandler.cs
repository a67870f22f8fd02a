namespace Lanlavik.Progiciel.Data.SqlClient
{
    /// <summary>
    /// Gestionnaire des exceptions d'accès aux données.
    /// </summary>
    public class DataAccessExceptionHandler : Lanlavik.Data.SqlClient.DataAccessExceptionHandlerBase
    {
        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessExceptionHandler"/>.
        /// </summary>
        public DataAccessExceptionHandler()
        { }

        #endregion

        /// <inheritdoc />
        public override bool OnAnalyze(Lanlavik.Data.SqlClient.DataAccessViolation violation, Lanlavik.Data.BusinessResult br)
        {
            // Never handles a violation itself, leaving it to the default handling in the base
            // class.
            return false;
        }

        /// <inheritdoc />
        public override bool OnAnalyzes(Lanlavik.Data.SqlClient.SqlExceptionHandler exceptionHandler, Lanlavik.Data.BusinessResult br)
        {
            // Likewise declines every SQL exception.
            return false;
        }
    }
}
