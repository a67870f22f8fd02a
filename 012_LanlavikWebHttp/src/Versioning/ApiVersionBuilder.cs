namespace Lanlavik.Web.Http.Versioning
{
    /// <summary>
    /// Builder pour initialiser et peupler la liste des versions disponibles
    /// </summary>
    public class ApiVersionBuilder
    {
        private readonly string _mainNamespace;
        private readonly string _apiVersion;
        private readonly ApiVersionDefinitions _apiVersionDefinitions;

        internal ApiVersionBuilder(string mainNamespace, string apiVersion, ApiVersionDefinitions apiVersionDefinitions)
        {
            // The constructor registers the version right away, so creating a builder is enough to
            // declare that version.
            _mainNamespace = mainNamespace;
            _apiVersion = apiVersion;
            _apiVersionDefinitions = apiVersionDefinitions;
            _apiVersionDefinitions.AddVersion(apiVersion);
        }

        /// <summary>
        /// Permet d'ajouter une version d'un projet tier (avec un nom différent)
        /// ce projet tier doit exposer les mêmes endpoints (versionnés, méthodes, chemin de routage) pour que cela ait du sens
        /// </summary>
        /// <param name="thirdPartyApiVersion"></param>
        /// <param name="thirdPartyNamespace"></param>
        /// <returns></returns>
        public ApiVersionBuilder Substitute(string thirdPartyApiVersion, string thirdPartyNamespace)
        {
            // Both values must be non-empty. The version must also parse as an ApiVersion, or
            // AddMapping throws FormatException.
            Requires.NotNullOrEmpty(thirdPartyNamespace, "thirdPartyNamespace");
            Requires.NotNullOrEmpty(thirdPartyApiVersion, "thirdPartyApiVersion");

            // Maps the main version to the third-party version for that namespace. Calling
            // Substitute again for the same namespace overwrites the earlier mapping.
            _apiVersionDefinitions.AddMapping(_apiVersion, thirdPartyApiVersion, thirdPartyNamespace);
            return this;
        }
    }
}
