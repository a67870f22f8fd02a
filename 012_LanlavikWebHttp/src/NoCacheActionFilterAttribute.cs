using System;
using System.Net.Http.Headers;
using System.Web.Http.Filters;

namespace Lanlavik.Web.Http
{
    /// <summary>
    /// Classe de filtrage interdisant la mise en cache d'une action
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    internal sealed class NoCacheActionFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Ajoute l'entête HTTP pour interdire le cache
        /// </summary>
        /// <param name="actionExecutedContext">Le contexte de l'action exécutée</param>
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            // Throws when the context is null. This check comes before the base call, so a null
            // context never reaches the base filter.
            Requires.NotNull(actionExecutedContext, "actionExecutedContext");

            base.OnActionExecuted(actionExecutedContext);

            // The response can be null when the action threw, so headers are only set when there
            // is a response to carry them.
            if ((actionExecutedContext.Response != null) && (actionExecutedContext.Response.Headers != null))
            {
                actionExecutedContext.Response.Headers.CacheControl = new CacheControlHeaderValue() { NoStore = true };
                actionExecutedContext.Response.Headers.Pragma.Add(new NameValueHeaderValue("no-store"));
            }
        }
    }
}
