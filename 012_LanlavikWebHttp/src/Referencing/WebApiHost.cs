using System.Collections.Generic;

namespace Lanlavik.Web.Http.Referencing
{
    // Classe volontairement mutable pour permettre le bindage depuis l'appelant (appel du service de référencement)
    // Norme SonarQube désactivée pour correspondre au JSON
    internal class WebApiHost
    {
        public string Name { get; set; }
        /// <summary>
        /// Property names are kept as they are because the object is serialised to JSON for the
        /// directory service.
        /// </summary>
        public IReadOnlyCollection<WebApiEndpoint> ApiEndpoints { get; set; }
        public string ApiEndpointsRootUrl { get; set; }
        public string ApplicationVersion { get; set; }
        /// <summary>
        /// The health check properties stay 0 or null when no health endpoint was found.
        /// </summary>
        public int HealthCheckDelayMs { get; set; }
        public string HealthCheckEndpoint { get; set; }
        public int HealthCheckThreshold { get; set; }
    }
}
