namespace Lanlavik.Web.Http.Referencing
{
    // Classe volontairement mutable pour permettre le bindage depuis l'appelant (appel du service de référencement)
    // Norme SonarQube désactivée pour correspondre au JSON
    internal class WebApiEndpoint
    {
        /// <summary>
        /// Built one per ApiEnpoint, copying its name, url and method unchanged.
        /// </summary>
        public string Name { get; set; }
        public string Url { get; set; }
        public string Method { get; set; }
    }
}
