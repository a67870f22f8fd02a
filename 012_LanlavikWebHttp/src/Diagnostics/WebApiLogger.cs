using Lanlavik.Diagnostics;
using System.Web.Http.ExceptionHandling;

namespace Lanlavik.Web.Http.Diagnostics
{
    /// <summary>
    /// Gestionnaire d'exception pour les API Services (Controllers qui dérivent de ApiController)
    /// </summary>
    public class WebApiLogger : ExceptionLogger
    {
        /// <summary>
        /// Méthode de loggage d'une exception
        /// </summary> 
        /// <param name="context">Le contexte de l'exception</param>
        public override void Log(ExceptionLoggerContext context)
        {
            Requires.NotNull(context, nameof(context));

            // Only traces the exception; the response sent to the client is left to Web API.
            Trace.Write(context.Exception);
        }
    }
}
