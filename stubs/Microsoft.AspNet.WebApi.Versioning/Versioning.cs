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
using System.Web.Http;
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
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Reflection;

    /// <summary>An API description that belongs to one API version; GroupName names its document.</summary>
    public class VersionedApiDescription : ApiDescription
    {
        public string GroupName { get; set; }
        public ApiVersion ApiVersion { get; set; }
        public bool IsDeprecated { get; set; }
    }

    /// <summary>Describes each action once per API version that its controller serves, grouped as "v1", "v1.5"...;
    /// actions of controllers that declare no version keep their plain description.</summary>
    public class VersionedApiExplorer : IApiExplorer
    {
        private static readonly PropertyInfo _responseDescription = typeof(ApiDescription).GetProperty(nameof(ApiDescription.ResponseDescription));
        private readonly System.Web.Http.HttpConfiguration _configuration;
        private readonly Lazy<Collection<ApiDescription>> _descriptions;

        public VersionedApiExplorer(System.Web.Http.HttpConfiguration configuration)
        {
            _configuration = configuration;
            _descriptions = new Lazy<Collection<ApiDescription>>(Explore);
        }

        public Collection<ApiDescription> ApiDescriptions => _descriptions.Value;

        private Collection<ApiDescription> Explore()
        {
            var controllers = _configuration.Services.GetHttpControllerSelector().GetControllerMapping().Values;
            var descriptions = new List<ApiDescription>(new ControllerFilteredExplorer(_configuration, c => Providers(c).Count == 0).ApiDescriptions);
            foreach (ApiVersion version in controllers.SelectMany(c => Providers(c).SelectMany(p => p.Versions)).Distinct().OrderBy(v => v))
            {
                var explorer = new ControllerFilteredExplorer(_configuration, c => Providers(c).Any(p => p.Versions.Contains(version)));
                descriptions.AddRange(explorer.ApiDescriptions.Select(description => Versioned(description, version)));
            }
            return new Collection<ApiDescription>(descriptions);
        }

        private static Collection<IApiVersionProvider> Providers(HttpControllerDescriptor controller) => controller.GetCustomAttributes<IApiVersionProvider>(true);

        private static ApiDescription Versioned(ApiDescription description, ApiVersion version)
        {
            var versioned = new VersionedApiDescription
            {
                HttpMethod = description.HttpMethod,
                RelativePath = description.RelativePath,
                ActionDescriptor = description.ActionDescriptor,
                Route = description.Route,
                Documentation = description.Documentation,
                ApiVersion = version,
                GroupName = "v" + version.MajorVersion.ToString(CultureInfo.InvariantCulture) + (version.MinorVersion == 0 ? string.Empty : "." + version.MinorVersion.ToString(CultureInfo.InvariantCulture)),
                IsDeprecated = Providers(description.ActionDescriptor.ControllerDescriptor).Where(p => p.Versions.Contains(version)).All(p => (p.Options & ApiVersionProviderOptions.Deprecated) != 0),
            };
            _responseDescription.SetValue(versioned, description.ResponseDescription);
            foreach (ApiParameterDescription parameter in description.ParameterDescriptions)
            {
                versioned.ParameterDescriptions.Add(parameter);
            }
            return versioned;
        }

        private sealed class ControllerFilteredExplorer : System.Web.Http.Description.ApiExplorer
        {
            private readonly Func<HttpControllerDescriptor, bool> _filter;

            public ControllerFilteredExplorer(System.Web.Http.HttpConfiguration configuration, Func<HttpControllerDescriptor, bool> filter) : base(configuration)
            {
                _filter = filter;
            }

            public override bool ShouldExploreController(string controllerVariableValue, HttpControllerDescriptor controllerDescriptor, IHttpRoute route)
            {
                return _filter(controllerDescriptor) && base.ShouldExploreController(controllerVariableValue, controllerDescriptor, route);
            }
        }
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

        /// <summary>Replaces the API explorer with one describing each action per API version.</summary>
        public static VersionedApiExplorer AddVersionedApiExplorer(this HttpConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            var explorer = new VersionedApiExplorer(configuration);
            configuration.Services.Replace(typeof(IApiExplorer), explorer);
            return explorer;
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
