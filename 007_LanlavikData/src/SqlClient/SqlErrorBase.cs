namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Erreur SQL Server connue, repérée par son numéro, et la façon dont elle est traitée.
    /// </summary>
    public abstract class SqlErrorBase
    {
        /// <summary>Initialise l'erreur de numéro donné.</summary>
        protected SqlErrorBase(int number)
        {
            Number = number;
        }

        /// <summary>Numéro de l'erreur SQL Server.</summary>
        public int Number { get; private set; }
    }
}
