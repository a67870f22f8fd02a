// Stand-in for Swashbuckle.Core (Swashbuckle.Application), which NuGet does not serve here.
// EnableSwagger serves, for each API version, a Swagger 2.0 document of the actions that Web API's
// ApiExplorer describes; EnableSwaggerUi serves a plain page linking to the documents (the UI's
// scripts and styles are not rebuilt).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using Newtonsoft.Json;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    public class VersionInfoBuilder
    {
        internal readonly Dictionary<string, Info> Versions = new Dictionary<string, Info>(StringComparer.OrdinalIgnoreCase);

        public void Version(string version, string title)
        {
            Versions[version] = new Info { version = version, title = title };
        }
    }

    public class SwaggerDocsConfig
    {
        internal Func<ApiDescription, string, bool> VersionSupportResolver;
        internal readonly VersionInfoBuilder VersionInfoBuilder = new VersionInfoBuilder();
        internal Func<HttpRequestMessage, string> RootUrlResolver = DefaultRootUrl;
        internal readonly List<Func<IOperationFilter>> OperationFilters = new List<Func<IOperationFilter>>();
        internal readonly List<Func<ISchemaFilter>> SchemaFilters = new List<Func<ISchemaFilter>>();

        public void MultipleApiVersions(Func<ApiDescription, string, bool> versionSupportResolver, Action<VersionInfoBuilder> configure)
        {
            VersionSupportResolver = versionSupportResolver;
            configure?.Invoke(VersionInfoBuilder);
        }

        public void RootUrl(Func<HttpRequestMessage, string> rootUrlResolver)
        {
            RootUrlResolver = rootUrlResolver;
        }

        public void OperationFilter<TFilter>() where TFilter : IOperationFilter, new()
        {
            OperationFilters.Add(() => new TFilter());
        }

        public void SchemaFilter<TFilter>() where TFilter : ISchemaFilter, new()
        {
            SchemaFilters.Add(() => new TFilter());
        }

        internal static string DefaultRootUrl(HttpRequestMessage request)
        {
            return request.RequestUri.GetLeftPart(UriPartial.Authority) + request.GetRequestContext().VirtualPathRoot.TrimEnd('/');
        }
    }

    public class SwaggerUiConfig
    {
        internal string DocumentTitle = "Swagger UI";
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly string _docsRouteTemplate;
        private readonly SwaggerDocsConfig _docsConfig;

        internal SwaggerEnabledConfiguration(HttpConfiguration httpConfig, string docsRouteTemplate, SwaggerDocsConfig docsConfig)
        {
            _httpConfig = httpConfig;
            _docsRouteTemplate = docsRouteTemplate;
            _docsConfig = docsConfig;
        }

        public void EnableSwaggerUi(string routeTemplate, Action<SwaggerUiConfig> configure = null)
        {
            var uiConfig = new SwaggerUiConfig();
            configure?.Invoke(uiConfig);
            var versions = _docsConfig.VersionInfoBuilder.Versions.Keys.DefaultIfEmpty("v1").ToList();
            // Every request that matches this route gets the same link page, whatever path the
            // template captures, unlike Swashbuckle, which answers with the Swagger UI file that
            // the request names.
            _httpConfig.Routes.MapHttpRoute("swagger_ui" + routeTemplate, routeTemplate, null, null, new DelegatingAnswer(request =>
            {
                string root = _docsConfig.RootUrlResolver(request);
                var html = new StringBuilder("<!DOCTYPE html><html><head><title>" + WebUtility.HtmlEncode(uiConfig.DocumentTitle) + "</title></head><body><ul>");
                foreach (string version in versions)
                {
                    string url = root + "/" + _docsRouteTemplate.Replace("{apiVersion}", version);
                    html.Append("<li><a href=\"" + WebUtility.HtmlEncode(url) + "\">" + WebUtility.HtmlEncode(version) + "</a></li>");
                }
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(html.Append("</ul></body></html>").ToString(), Encoding.UTF8, "text/html") };
            }));
        }
    }

    internal sealed class DelegatingAnswer : HttpMessageHandler
    {
        private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;

        public DelegatingAnswer(Func<HttpRequestMessage, HttpResponseMessage> answer)
        {
            _answer = answer;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.FromResult(_answer(request));
        }
    }

    /// <summary>Builds the Swagger document of one API version.</summary>
    internal sealed class SwaggerGenerator
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly SwaggerDocsConfig _config;

        public SwaggerGenerator(HttpConfiguration httpConfig, SwaggerDocsConfig config)
        {
            _httpConfig = httpConfig;
            _config = config;
        }

        public SwaggerDocument GetSwagger(string rootUrl, string apiVersion)
        {
            Info info;
            if (!_config.VersionInfoBuilder.Versions.TryGetValue(apiVersion, out info))
            {
                if (_config.VersionInfoBuilder.Versions.Count > 0 || !string.Equals(apiVersion, "v1", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                info = new Info { version = "v1", title = "API" };
            }

            var registry = new SchemaRegistry(_httpConfig.Formatters.JsonFormatter.SerializerSettings.ContractResolver, _config.SchemaFilters.Select(create => create()).ToList());
            List<IOperationFilter> operationFilters = _config.OperationFilters.Select(create => create()).ToList();
            var paths = new SortedDictionary<string, IDictionary<string, Operation>>(StringComparer.Ordinal);

            foreach (ApiDescription description in _httpConfig.Services.GetApiExplorer().ApiDescriptions
                .Where(d => _config.VersionSupportResolver == null || _config.VersionSupportResolver(d, apiVersion)))
            {
                string path = "/" + description.RelativePath.Split('?')[0];
                if (!paths.TryGetValue(path, out IDictionary<string, Operation> pathItem))
                {
                    pathItem = paths[path] = new SortedDictionary<string, Operation>(StringComparer.Ordinal);
                }
                Operation operation = CreateOperation(description, path, registry);
                foreach (IOperationFilter filter in operationFilters)
                {
                    filter.Apply(operation, registry, description);
                }
                pathItem[description.HttpMethod.Method.ToLowerInvariant()] = operation;
            }

            var root = new Uri(rootUrl.TrimEnd('/') + "/");
            return new SwaggerDocument
            {
                info = info,
                host = root.Authority,
                basePath = root.AbsolutePath.Length > 1 ? root.AbsolutePath.TrimEnd('/') : "/",
                schemes = new List<string> { root.Scheme },
                paths = paths,
                definitions = registry.Definitions.Count > 0 ? registry.Definitions : null,
            };
        }

        private static Operation CreateOperation(ApiDescription description, string path, SchemaRegistry registry)
        {
            HttpActionDescriptor action = description.ActionDescriptor;
            var parameters = new List<Parameter>();
            foreach (ApiParameterDescription parameterDescription in description.ParameterDescriptions)
            {
                Type type = parameterDescription.ParameterDescriptor?.ParameterType ?? typeof(string);
                var parameter = new Parameter { name = parameterDescription.Name, description = parameterDescription.Documentation };
                if (parameterDescription.Source == ApiParameterSource.FromBody)
                {
                    parameter.@in = "body";
                    parameter.required = true;
                    parameter.schema = registry.GetOrRegister(type);
                }
                else
                {
                    bool inPath = path.IndexOf("{" + parameterDescription.Name + "}", StringComparison.OrdinalIgnoreCase) >= 0;
                    parameter.@in = inPath ? "path" : "query";
                    parameter.required = inPath || !(parameterDescription.ParameterDescriptor?.IsOptional ?? false);
                    Schema schema = registry.GetOrRegister(type);
                    parameter.type = schema.type ?? "string";
                    parameter.format = schema.format;
                    parameter.items = schema.items;
                }
                parameters.Add(parameter);
            }

            Type responseType = description.ResponseDescription.ResponseType ?? description.ResponseDescription.DeclaredType;
            var responses = new Dictionary<string, Response>();
            if (responseType == null || responseType == typeof(void))
            {
                responses["204"] = new Response { description = "No Content" };
            }
            else
            {
                bool untyped = typeof(IHttpActionResult).IsAssignableFrom(responseType) || typeof(HttpResponseMessage).IsAssignableFrom(responseType);
                responses["200"] = new Response { description = "OK", schema = untyped ? null : registry.GetOrRegister(responseType) };
            }

            return new Operation
            {
                tags = new List<string> { action.ControllerDescriptor.ControllerName },
                operationId = action.ControllerDescriptor.ControllerName + "_" + action.ActionName,
                parameters = parameters.Count > 0 ? parameters : null,
                responses = responses,
                deprecated = action.GetCustomAttributes<ObsoleteAttribute>().Any() ? true : (bool?)null,
            };
        }
    }
}

namespace System.Web.Http
{
    using Swashbuckle.Application;

    public static class SwaggerHttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, string routeTemplate, Action<SwaggerDocsConfig> configure = null)
        {
            var config = new SwaggerDocsConfig();
            configure?.Invoke(config);
            var generator = new SwaggerGenerator(httpConfig, config);
            httpConfig.Routes.MapHttpRoute("swagger_docs" + routeTemplate, routeTemplate, null, null, new DelegatingAnswer(request =>
            {
                object apiVersion = request.GetRouteData()?.Values["apiVersion"];
                SwaggerDocument document = generator.GetSwagger(config.RootUrlResolver(request), apiVersion as string ?? "v1");
                if (document == null)
                {
                    return request.CreateErrorResponse(HttpStatusCode.NotFound, "Unknown API version: " + apiVersion);
                }
                string json = JsonConvert.SerializeObject(document, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.Indented });
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            }));
            return new SwaggerEnabledConfiguration(httpConfig, routeTemplate, config);
        }
    }
}
