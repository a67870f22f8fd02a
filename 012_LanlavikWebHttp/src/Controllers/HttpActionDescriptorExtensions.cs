/*
 * Decides whether an action may skip authentication. It returns true when AllowAnonymousAttribute
 * is on the action or on its controller, and both the JWT filter and the Swagger authorization
 * filter call it.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace Lanlavik.Web.Http.Controllers
{
    internal static class HttpActionDescriptorExtensions
    {
        public static bool AllowAnonymous(this HttpActionDescriptor actionDescriptor)
        {
            // Attributes on the action itself and on its controller are read.
            return actionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any()
                || (actionDescriptor.ControllerDescriptor != null
                    && actionDescriptor.ControllerDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any());
        }
    }
}
