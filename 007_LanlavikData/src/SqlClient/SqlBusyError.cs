namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Erreur due à un serveur occupé (délai dépassé, interblocage) : elle devient une violation métier.
    /// </summary>
    public class SqlBusyError : SqlErrorBase
    {
        /// <summary>Initialise l'erreur de numéro donné et le code d'erreur métier de la violation.</summary>
        public SqlBusyError(int number, int busyErrorKind) : base(number)
        {
            BusyErrorKind = busyErrorKind;
        }

        /// <summary>Code d'erreur métier de la violation.</summary>
        public int BusyErrorKind { get; private set; }
    }
}
