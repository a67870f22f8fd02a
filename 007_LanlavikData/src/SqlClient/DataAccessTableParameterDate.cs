namespace Lanlavik.Data.SqlClient
{
    using System;

    /// <summary>
    /// Décrit la table des dates qui sera envoyée en paramètre dans une procédure stockée.
    /// (Cf. Fonctionnalité de SQLServer 2008).
    /// </summary>
    public sealed class DataAccessTableParameterDate : DataAccessTableParameter<DateTime>
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameterDate"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        public DataAccessTableParameterDate(string parameterName)
            : base(parameterName, "[IW].[TypeTableDate]", "Value")
        {
        }
    }
}
