namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Erreur due aux données (contrainte, clé, valeur nulle) : elle devient une <see cref="SqlBusinessViolation"/>.
    /// </summary>
    public class SqlDataError : SqlErrorBase
    {
        /// <summary>Initialise l'erreur de numéro et de sorte donnés.</summary>
        public SqlDataError(int number, SqlExceptionKind kind) : this(number, kind, false) { }

        /// <summary>Initialise l'erreur ; <paramref name="hasConstraint"/> indique que son message nomme une contrainte.</summary>
        public SqlDataError(int number, SqlExceptionKind kind, bool hasConstraint) : base(number)
        {
            Kind = kind;
            HasConstraint = hasConstraint;
        }

        /// <summary>Sorte de l'erreur.</summary>
        public SqlExceptionKind Kind { get; private set; }

        /// <summary>Indique que le message de l'erreur nomme une contrainte.</summary>
        public bool HasConstraint { get; private set; }
    }
}
