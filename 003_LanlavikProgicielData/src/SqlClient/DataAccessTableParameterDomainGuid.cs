namespace Lanlavik.Progiciel.Data.SqlClient
{
    /// <summary>
    /// Cette classe implémente le type de table <b>[IP].[TypeTableDomain_Guid]</b>
    /// </summary>
    public sealed class DataAccessTableParameterDomainGuid
        : Lanlavik.Data.SqlClient.DataAccessTableParameter<int, System.Guid>
    {
        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameterDomainGuid"/>.
        /// </summary>
        /// <param name="parameterName">Le nom du paramètre.</param>
        public DataAccessTableParameterDomainGuid(string parameterName)
            : base(parameterName, "[IP].[TypeTableDomain_Guid]", "DomainId", "Value")
        { }

        #endregion
    }
}
