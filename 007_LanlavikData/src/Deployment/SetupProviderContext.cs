namespace Lanlavik.Data.Deployment
{
    /// <summary>
    /// Classe pour les paramétrages de la compression/décompression des packages xml.
    /// </summary>
    public class SetupProviderContext
    {
        #region Properties

        /// <summary>
        /// Gets or sets le chemin de génération.
        /// </summary>
        public string GenerateContentPath { get; set; }

        /// <summary>
        /// Gets or sets le chemin de restauration.
        /// </summary>
        public string RestoreFolderPath { get; set; }

        /// <summary>
        /// Gets or sets the native self extractor stub infos.
        /// </summary>
        /// <value>The native self extractor stub infos.</value>
        public PackageExecutionInfos NativeSelfExtractorStubInfos { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether self extractor .exe will be prepared along with .dplx package.
        /// </summary>
        /// <value>
        /// <c>true</c> if self extractor .exe will be prepared; otherwise resource archive must be handled <c>false</c>.
        /// </value>
        public bool PrepareAutoextractPackage { get; set; }
        #endregion
    }
}
