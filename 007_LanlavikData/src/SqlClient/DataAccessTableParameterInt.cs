namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Décrit la table des entiers qui sera envoyée en paramètre dans une procédure stockée.
    /// (Cf. Fonctionnalité de SQLServer 2008).
    /// </summary>
    public sealed class DataAccessTableParameterInt : DataAccessTableParameter<int>
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameterInt"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        public DataAccessTableParameterInt(string parameterName)
            : base(parameterName, "[IW].[TypeTableInt]", "Value")
        {
        }
    }
}
