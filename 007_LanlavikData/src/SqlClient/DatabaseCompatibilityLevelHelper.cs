namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Classe utilitaire concernant les niveaux de compatibilités liés à des versions de SQLServer.
    /// </summary>
    public static class DatabaseCompatibilityLevelHelper
    {
        #region Constantes

        /// <summary>
        /// Numéro du niveau de compatibilité lié à SQL Server 2008, soit 100.
        /// </summary>
        public static readonly int SqlServer2008 = 100;

        /// <summary>
        /// Numéro du niveau de compatibilité lié à SQL Server 2012, soit 110.
        /// </summary>
        public static readonly int SqlServer2012 = 110;

        /// <summary>
        /// Numéro du niveau de compatibilité lié à SQL Server 2014, soit 120.
        /// </summary>
        public static readonly int SqlServer2014 = 120;

        /// <summary>
        /// Numéro du niveau de compatibilité lié à SQL Server 2016, soit 130.
        /// </summary>
        public static readonly int SqlServer2016 = 130;
        #endregion
    }
}
