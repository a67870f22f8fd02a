using System.Linq;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace Lanlavik.Web.Http.Controllers
{
    internal static class HttpActionDescriptorExtensions
    {
        public static bool AllowAnonymous(this HttpActionDescriptor actionDescriptor)
        {
            // Only attributes on the action itself are read, not those on its controller.
            return actionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any();
        }
    }
}
