namespace Lanlavik.Data.SqlClient
{
    using System;

    /// <summary>
    /// Décrit la table des identifiants uniques (Guid) qui sera envoyée en paramètre dans une procédure stockée.
    /// (Cf. Fonctionnalité de SQLServer 2008).
    /// </summary>
    public sealed class DataAccessTableParameterGuid : DataAccessTableParameter<Guid>
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameterGuid"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        public DataAccessTableParameterGuid(string parameterName)
            : base(parameterName, "[IW].[TypeTableGuid]", "Value")
        {
        }
    }
}
