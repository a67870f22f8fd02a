// Stand-in for Microsoft.AspNet.WebApi.Versioning and its ApiExplorer package, which NuGet does not serve here.
// A route parameter with the "apiVersion" constraint selects, among the controllers sharing an attribute route,
// the one whose IApiVersionProvider attributes list the requested version.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;
using Microsoft.Web.Http;
using Microsoft.Web.Http.Routing;
using Microsoft.Web.Http.Versioning;

namespace Microsoft.Web.Http.Routing
{
    /// <summary>Matches a route value that is an API version.</summary>
    public sealed class ApiVersionRouteConstraint : IHttpRouteConstraint
    {
        public bool Match(HttpRequestMessage request, IHttpRoute route, string parameterName, IDictionary<string, object> values, HttpRouteDirection routeDirection)
        {
            return values.TryGetValue(parameterName, out object value) && ApiVersion.TryParse(value as string, out ApiVersion _);
        }
    }
}

namespace Microsoft.Web.Http.Dispatcher
{
    /// <summary>Keeps, among the attribute routes matched, those of the controllers serving the requested version.</summary>
    public class ApiVersionControllerSelector : DefaultHttpControllerSelector
    {
        private const string SubRoutesKey = "MS_SubRoutes";

        public ApiVersionControllerSelector(System.Web.Http.HttpConfiguration configuration) : base(configuration) { }

        public override HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            IHttpRouteData routeData = request.GetRouteData();
            if (routeData != null && routeData.Values.TryGetValue(SubRoutesKey, out object value) && value is IEnumerable<IHttpRouteData> subRoutes)
            {
                IHttpRouteData[] candidates = subRoutes.ToArray();
                ApiVersion requested = null;
                IHttpRouteData[] served = candidates.Where(subRoute =>
                {
                    ApiVersion version = RequestedVersion(subRoute);
                    requested = requested ?? version;
                    return version == null || Actions(subRoute).Any(action => Serves(action.ControllerDescriptor, version));
                }).ToArray();
                if (requested != null)
                {
                    if (served.Length == 0)
                    {
                        throw new System.Web.Http.HttpResponseException(request.CreateErrorResponse(HttpStatusCode.BadRequest, "The API version '" + requested + "' is not supported."));
                    }
                    routeData.Values[SubRoutesKey] = served;
                }
            }
            return base.SelectController(request);
        }

        private static ApiVersion RequestedVersion(IHttpRouteData subRoute)
        {
            foreach (KeyValuePair<string, object> constraint in subRoute.Route.Constraints)
            {
                if (constraint.Value is ApiVersionRouteConstraint && subRoute.Values.TryGetValue(constraint.Key, out object text)
                    && ApiVersion.TryParse(text as string, out ApiVersion version))
                {
                    return version;
                }
            }
            return null;
        }

        private static IEnumerable<HttpActionDescriptor> Actions(IHttpRouteData subRoute)
        {
            return subRoute.Route.DataTokens != null && subRoute.Route.DataTokens.TryGetValue("actions", out object actions)
                ? (IEnumerable<HttpActionDescriptor>)actions
                : Enumerable.Empty<HttpActionDescriptor>();
        }

        internal static bool Serves(HttpControllerDescriptor controller, ApiVersion version)
        {
            var providers = controller.GetCustomAttributes<IApiVersionProvider>(true);
            return providers.Count == 0 || providers.Any(provider => provider.Versions.Contains(version));
        }
    }
}

namespace Microsoft.Web.Http.Description
{
    /// <summary>An API description that belongs to one API version; GroupName names its document.</summary>
    public class VersionedApiDescription : ApiDescription
    {
        public string GroupName { get; set; }
        public ApiVersion ApiVersion { get; set; }
        public bool IsDeprecated { get; set; }
    }
}

namespace System.Web.Http
{
    using Microsoft.Web.Http.Description;
    using Microsoft.Web.Http.Dispatcher;

    public static class HttpConfigurationExtensions
    {
        /// <summary>Routes requests of versioned attribute routes to the controller serving the version.</summary>
        public static void AddApiVersioning(this HttpConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            configuration.Services.Replace(typeof(IHttpControllerSelector), new ApiVersionControllerSelector(configuration));
        }
    }

    public static class ApiDescriptionExtensions
    {
        /// <summary>True when the described action's controller declares its versions deprecated.</summary>
        public static bool IsDeprecated(this ApiDescription apiDescription)
        {
            if (apiDescription is VersionedApiDescription versioned)
            {
                return versioned.IsDeprecated;
            }
            var providers = apiDescription?.ActionDescriptor?.ControllerDescriptor?.GetCustomAttributes<IApiVersionProvider>(true);
            return providers != null && providers.Count > 0 && providers.All(provider => (provider.Options & ApiVersionProviderOptions.Deprecated) != 0);
        }
    }
}
