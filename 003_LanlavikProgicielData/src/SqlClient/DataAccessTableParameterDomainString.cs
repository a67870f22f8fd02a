namespace Lanlavik.Progiciel.Data.SqlClient
{
    /// <summary>
    /// Cette classe implémente le type de table <b>[IP].[TypeTableDomain_String]</b>
    /// </summary>
    public sealed class DataAccessTableParameterDomainString
        : Lanlavik.Data.SqlClient.DataAccessTableParameter<int, string>
    {
        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameterDomainString"/>.
        /// </summary>
        /// <param name="parameterName">Le nom du paramètre.</param>
        public DataAccessTableParameterDomainString(string parameterName)
            : base(parameterName, "[IP].[TypeTableDomain_String]", "DomainId", "Value", 200)
        { }

        #endregion
    }
}
