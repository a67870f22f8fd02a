using System.Globalization;

namespace Lanlavik.Web.Http
{
    /// <summary>
    /// Contexte de base d'une requête HTTP
    /// </summary>
    public class HttpRequestContextBase
    {
        /// <summary>
        /// Langue associée à la requête
        /// </summary>
        public CultureInfo Language { get; set; }
    }
}
