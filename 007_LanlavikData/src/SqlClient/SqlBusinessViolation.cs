namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Violation de données relevée dans une erreur SQL Server.
    /// </summary>
    public class SqlBusinessViolation
    {
        /// <summary>Sorte de l'erreur.</summary>
        public SqlExceptionKind Kind { get; set; }
        /// <summary>Nom de la contrainte en cause.</summary>
        public string ConstraintName { get; set; }
        /// <summary>Numéro de l'erreur SQL Server.</summary>
        public int ErrorNumber { get; set; }
        /// <summary>Message de l'erreur SQL Server.</summary>
        public string ErrorMessage { get; set; }
        /// <summary>Nom de la colonne en cause.</summary>
        public string ColumnName { get; set; }
        /// <summary>Nom de la table en cause.</summary>
        public string TableName { get; set; }
    }
}
