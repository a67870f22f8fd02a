namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Décrit la table des chaînes de caractères qui sera envoyée en paramètre dans une procédure stockée.
    /// (Cf. Fonctionnalité de SQLServer 2008).
    /// </summary>
    public sealed class DataAccessTableParameterString : DataAccessTableParameter<string>
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameterString"/>
        /// et sa longueur est de 200 caractères.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        public DataAccessTableParameterString(string parameterName)
            : base(parameterName, "[IW].[TypeTableString]", "Value", 200)
        {
        }
    }
}
