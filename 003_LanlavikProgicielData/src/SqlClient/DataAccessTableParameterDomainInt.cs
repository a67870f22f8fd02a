namespace Lanlavik.Progiciel.Data.SqlClient
{
    /// <summary>
    /// Cette classe implémente le type de table <b>[IP].[TypeTableDomain_Int]</b>
    /// </summary>
    public sealed class DataAccessTableParameterDomainInt
        : Lanlavik.Data.SqlClient.DataAccessTableParameter<int, int>
    {
        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameterDomainInt"/>.
        /// </summary>
        /// <param name="parameterName">Le nom du paramètre.</param>
        public DataAccessTableParameterDomainInt(string parameterName)
            : base(parameterName, "[IP].[TypeTableDomain_Int]", "DomainId", "Value")
        { }

        #endregion
    }
}
