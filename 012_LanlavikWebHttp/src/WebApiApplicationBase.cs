/*
 * Sets up a self-hosted Web API server in one Initialize call. It configures tracing and the log
 * context, server-side service parameters, the connection string rule, resource assemblies, JSON
 * output, optional token authentication, versioned attribute routes, one Swagger doc and UI per
 * ApiAccessLevel value, and finally registers the discovered endpoints with an application
 * directory. Derived classes adjust the result through virtual members such as
 * ServiceApplicationParameters, ConnectionStringRule, SwaggerDefaultApiAccessLevel and the Swagger
 * hooks. The trace context built by CommonApplicationInformationsForLog also pushes App Insights
 * settings into static listener fields each time it is computed. Several steps read
 * SetupParameters.Default, so that configuration must be loadable before Initialize runs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Filters;
using Lanlavik.Configuration;
using System.Collections.Generic;
using Lanlavik.Web.Http.ApiExplorer;
using Lanlavik.IO;
using System.Collections.ObjectModel;
using Lanlavik.Diagnostics;
using Lanlavik.Web.Http.Diagnostics;
using Newtonsoft.Json;
using Lanlavik.Web.Http.Serialization;
using Microsoft.Web.Http.Versioning;
using Lanlavik.Web.Http.Versioning;
using Microsoft.Web.Http.Description;
using Swashbuckle.Application;
using Lanlavik.Web.Http.Referencing;
using Microsoft.Web.Http.Routing;
using System.Net.Http;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;
using System.IO;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using System.Web.Http.Results;
using Lanlavik.Web.Http.OpenApi;
using Lanlavik.Web.Http.IdentityModel;
using System.Web.Http.Routing;
using Lanlavik.Diagnostics.Tracing;
using Lanlavik.Platform;

namespace Lanlavik.Web.Http
{
    /// <summary>
    /// Classe de base à réutiliser pour la classe WebApiApplication des projets côté serveur
    /// </summary>
    public class WebApiApplicationBase
    {
        /// <summary>
        /// This prefix is appended without a separator to ApplicationDirectoryBaseAddress in
        /// ReferenceEndpoints, so that address needs its own trailing slash: "base/" gives
        /// "base/WebApi/".
        /// </summary>
        private const string _applicationDirectoryRoutePrefix = "WebApi/";
        /// <summary>
        /// Filled lazily by the ServiceApplicationParameters getter, or replaced through its
        /// internal setter.
        /// </summary>
        private IServiceApplicationParametersBase _serviceApplicationParameters;
        /// <summary>
        /// Read once when the type is initialized, so later registry changes are not seen; when
        /// true, it forces IsDebugModeActivated to return true.
        /// </summary>
        static readonly bool _isActiveDebugModeRegistry = DebugSetting.IsActiveDebugModeRegistry;

        /// <summary>
        /// Constructeur statique
        /// </summary>
        static WebApiApplicationBase()
        {
            // pour forcer le passage en TLS 1.2 (la version par défaut pas toujours satisfaisante)
            ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Configure le serveur WebApi (appelée par réflexion par le démarrage auto-hébergé) : traces, paramètres
        /// du serveur, règle de connexion, ressources, JSON, authentification, routes versionnées, documentation
        /// Swagger par niveau d'accès, puis référencement des points d'accès
        /// </summary>
        public void Initialize(HttpConfiguration config)
        {
            Requires.NotNull(config, nameof(config));

            // Traces are set up first so that the trace context function and the listeners are in
            // place before any later step runs.
            ConfigureTraces(config);
            InitializeServiceParameters();
            InitializeConnectionStringRule();
            RegisterApplicationResourcesAssemblies();
            ConfigureJson(config);

            // Authentication is off unless ActivateWebAPIAuthentication is present and true; when
            // it is on, the token filter goes into config.Filters and so applies to every action.
            if (AuthenticationActivated())
            {
                config.Filters.Add(new JsonWebTokenAuthenticationAttribute());
            }

            config.AddApiVersioning();
            config.AddVersionedApiExplorer();
            // The "apiVersion" key lets attribute route templates use a {version:apiVersion}
            // segment constraint; it must be in the map before MapHttpAttributeRoutes parses the
            // templates.
            var constraintResolver = new DefaultInlineConstraintResolver();
            constraintResolver.ConstraintMap.Add("apiVersion", typeof(ApiVersionRouteConstraint));
            config.MapHttpAttributeRoutes(constraintResolver);

            // Each enum value gets one Swagger doc route and one UI route, named by the lowercased
            // value: Public gives "swagger/public/docs/{apiVersion}" and
            // "swagger/public/ui/index".
            foreach (ApiAccessLevel accessLevel in Enum.GetValues(typeof(ApiAccessLevel)))
            {
                string level = accessLevel.ToString().ToLowerInvariant();
                config.EnableSwagger("swagger/" + level + "/docs/{apiVersion}", CompleteSwaggerConfiguration(accessLevel))
                      .EnableSwaggerUi("swagger/" + level + "/ui/index", SwaggerUiConfiguration());
            }

            // EnsureInitialized runs the attribute route mapping, and the API explorer only sees
            // the endpoints after that, so ReferenceEndpoints must stay after this call.
            config.EnsureInitialized();
            ReferenceEndpoints(config);
        }

        /// <summary>
        /// Récupère les paramètres applicatifs côté serveur
        /// </summary>
        public virtual IServiceApplicationParametersBase ServiceApplicationParameters
        {
            get
            {
                // Without an override or an internal assignment, a default
                // ServiceApplicationParametersBase is created on first read and then reused.
                if (_serviceApplicationParameters == null)
                {
                    _serviceApplicationParameters = new ServiceApplicationParametersBase();
                }
                return _serviceApplicationParameters;
            }
            internal set { _serviceApplicationParameters = value; }
        }

        /// <summary>
        /// ConfigureTraces installs this as Trace.GetCurrentTraceContextFunction, so it runs
        /// whenever Trace asks for a context. It starts from the common information, lets the
        /// service parameters add extended properties, then attaches the project-specific text.
        /// </summary>
        internal TraceContext GetCurrentApplicationTraceContext()
        {
            TraceContext context = CommonApplicationInformationsForLog;

            ServiceApplicationParameters.GetProjectInformationsForLog(context.ExtendedProperties);
            context.SpecificApplicationInformationsForLog = ProjectInformationsForLog;

            return context;
        }

        /// <summary>
        /// Récupère les informations génériques communes à tout projet C#|Java applicatif côté serveur
        /// </summary>
        protected virtual TraceContext CommonApplicationInformationsForLog
        {
            get
            {
                // A new context is built on each read. OS and SQL probe failures are caught and
                // written into the field they concern instead of propagating.
                TraceContext context = new TraceContext();

                try
                {
                    context.OSVersion = OSHelper.OSVersion;
                }
                catch (Exception e)
                {
                    context.OSVersion = string.Format(CultureInfo.CurrentCulture, "Erreur lors de la récupération du numéro de version de l'OS");

                    // The exception message and stack trace are appended only at TraceLevel.Full;
                    // at any other level, the field keeps just the fixed text.
                    if (Trace.CurrentTraceLevel == TraceLevel.Full)
                    {
                        context.OSVersion += string.Format(CultureInfo.CurrentCulture, " ({0}) :\r\n{1}", e.Message, e.StackTrace);
                    }
                }

                // SQL probing runs only when the derived class keeps HasAnyLinkedSqlInstance true
                // and TraceContext.EnableSQLInformation is set. An empty DataSource leaves all SQL
                // fields unset.
                if (HasAnyLinkedSqlInstance && TraceContext.EnableSQLInformation)
                {
                    try
                    {
                        SqlHelper sqlHelper = new SqlHelper();

                        if (!string.IsNullOrEmpty(sqlHelper.DataSource))
                        {
                            context.SqlDataSource = sqlHelper.DataSource;

                            // A data source ending in a backslash, such as SERVER\, skips version
                            // and edition but still gets the host details below.
                            if (!sqlHelper.DataSource.EndsWith("\\", StringComparison.OrdinalIgnoreCase))
                            {
                                //Data base informations
                                context.SqlVersion = sqlHelper.SqlServerVersion.ToString();
                                context.SqlEdition = sqlHelper.DataBaseEdition;
                            }

                            SetSqlServerHostInformations(context, sqlHelper);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure in this block, including one raised while reading host
                        // details, is reported through SqlVersion.
                        context.SqlVersion = string.Format(CultureInfo.CurrentCulture, "Erreur lors de la récupération du numéro de version du serveur SQL");

                        if (Trace.CurrentTraceLevel == TraceLevel.Full)
                        {
                            context.SqlVersion += string.Format(CultureInfo.CurrentCulture, " ({0}) :\r\n{1}", e.Message, e.StackTrace);
                        }
                    }
                }

                // ServiceContextBase.Current is null outside a service call. A call from a server
                // rather than a Lanlavik client leaves the listener settings as they are.
                if (ServiceContextBase.Current != null)
                {
                    // For calls from a Lanlavik client, the telemetry key, session and level come
                    // from that caller's context. This overwrites static listener settings that
                    // are shared by every request.
                    if (ServiceContextBase.Current.IsCallFromLanlavikClient)
                    {
                        /*
                         * Informations concernant le client Lanlavik appelant le service
                         */
                        AppInsightsTraceListener.AppInsightsInstrumentationKey = ServiceContextBase.Current.AppInsightsInstrumentationKey;
                        AppInsightsTraceListener.AppInsightsSessionId = ServiceContextBase.Current.AppInsightsSessionId;
                        AppInsightsTraceListener.CurrentTraceLevel = (AppInsightsNotificationTraceLevel)ServiceContextBase.Current.AppInsigthsTraceLevel;
                    }
                    else
                    {
                        /*
                         * Informations concernant le serveur appelant le service
                         */
                    }
                }
                else
                {
                    // Outside a service call, a configured instrumentation key turns App Insights
                    // logging on at Error level with the static session GUID. With no key, the
                    // listener settings are left unchanged.
                    if (!string.IsNullOrEmpty(SetupParameters.Default.Service.AppInsightsInstrumentationKey))
                    {
                        AppInsightsTraceListener.AppInsightsInstrumentationKey = SetupParameters.Default.Service.AppInsightsInstrumentationKey;
                        AppInsightsTraceListener.AppInsightsSessionId = ServiceContextBase.AppInsightsSessionIdGuid.ToString();
                        AppInsightsTraceListener.CurrentTraceLevel = AppInsightsNotificationTraceLevel.Error;
                        AppInsightsTraceListener.IsAppInsightsTraceLogEnabled = true;
                    }
                }

                // IsAzure is read through .Value, so that setting must have a value here or this
                // getter throws InvalidOperationException.
                context.IsAzure = SetupParameters.Default.Diagnostic.IsAzure.Value;

                return context;
            }
        }

        /// <summary>
        /// Récupère les informations spécifiques au projet C#|Java applicatif appelant côté serveur
        /// </summary>
        private string ProjectInformationsForLog
        {
            get
            {
                // The result stays empty when the project supplies no ExceptionLogInformation; if
                // that getter throws, the result becomes an error message instead.
                string ProjectInformationsForLog = string.Empty;

                try
                {
                    if (!string.IsNullOrEmpty(ServiceApplicationParameters.ExceptionLogInformation))
                    {
                        ProjectInformationsForLog = ServiceApplicationParameters.ExceptionLogInformation;
                    }
                }
                catch (Exception e)
                {
                    ProjectInformationsForLog = string.Format(CultureInfo.CurrentCulture, "Erreur lors de la récupération des informations sur le contexte applicatif renseignées côté projet");

                    if (Trace.CurrentTraceLevel == TraceLevel.Full)
                    {
                        ProjectInformationsForLog += string.Format(CultureInfo.CurrentCulture, " ({0}) :\r\n{1}", e.Message, e.StackTrace);
                    }
                }

                return ProjectInformationsForLog;
            }
        }

        private static void SetSqlServerHostInformations(TraceContext applicationInformationsForLog, SqlHelper sqlHelper)
        {
            // Only the five known keys are copied; a key missing from the server's answer leaves
            // that context field unchanged.
            Dictionary<string, string> serverInstanceIformations = sqlHelper.GetServerInstanceInformations();
            string value = "";

            if (serverInstanceIformations.TryGetValue("Platform", out value))
            {
                applicationInformationsForLog.SqlServerHostPlatform = value;
            }
            if (serverInstanceIformations.TryGetValue("WindowsVersion", out value))
            {
                applicationInformationsForLog.SqlServerHostWindowsVersion = value;
            }
            if (serverInstanceIformations.TryGetValue("windows_release", out value))
            {
                applicationInformationsForLog.SqlServerHostWindowsRelease = value;
            }
            if (serverInstanceIformations.TryGetValue("ProcessorCount", out value))
            {
                applicationInformationsForLog.SqlServerHostProcessorCount = value;
            }
            if (serverInstanceIformations.TryGetValue("PhysicalMemory", out value))
            {
                applicationInformationsForLog.SqlServerHostPhysicalMemory = value;
            }
        }

        /// <summary>
        /// Active les construction ou l'utilisation des objets SqlHelper
        /// </summary>
        protected internal virtual bool HasAnyLinkedSqlInstance => true;

        private void ConfigureTraces(HttpConfiguration config)
        {
            // Registers GetCurrentApplicationTraceContext as the source of trace context before
            // any listener is created.
            Trace.GetCurrentTraceContextFunction = GetCurrentApplicationTraceContext;

            // CodeBase is a file URI, so it goes through Uri.LocalPath to become a file path. Logs
            // land in the ApplicationParamsDirectoryPath folder next to the assembly:
            // C:\app\bin\X.dll with "Params" gives C:\app\bin\Params\ErrLogWebApi.isa.
            string executingAssemblyPath = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
            string filePath = Path.Combine(Path.GetDirectoryName(executingAssemblyPath), SetupParameters.Default.Client.ApplicationParamsDirectoryPath);
            string fileNameWithPath = Path.Combine(filePath, "ErrLogWebApi.isa");

            TraceListenersInitializeHelper.InitializePlainTextListerner(fileNameWithPath);
            TraceListenersInitializeHelper.InitializeSerilogtraceListerner(Path.Combine(filePath, SerilogTraceListener.FileNameWeb));

            //Niveau de trace utilisé
            Trace.InitializeTraceLevel(new TraceLevelContext());

            // Services.Add appends the logger to the IExceptionLogger list, so it runs alongside
            // any other registered exception loggers.
            config.Services.Add(typeof(System.Web.Http.ExceptionHandling.IExceptionLogger), new WebApiLogger());
        }

        private static void ConfigureJson(HttpConfiguration config)
        {
            // The config's own settings object is modified in place and then assigned to
            // GlobalConfiguration as well, so both formatters share one instance.
            JsonSerializerSettings jsonSerializerSettings = config.Formatters.JsonFormatter.SerializerSettings;
            jsonSerializerSettings.Formatting = Formatting.Indented;
            // The resolver is a shared singleton, so each call to ConfigureJson adds another
            // SelectedFieldsFilter to it.
            CustomizableContractResolver.Instance.Add(new SelectedFieldsFilter());
            jsonSerializerSettings.ContractResolver = CustomizableContractResolver.Instance;
            GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings = jsonSerializerSettings;
        }

        /// <summary>
        /// Initialise les paramètres en applicatif du serveur
        /// </summary>
        private void InitializeServiceParameters()
        {
            // This whole step is skipped when ServiceProvider is already initialized, so the debug
            // mode and library list from this class take effect only if this code initializes it
            // first.
            bool isServiceProviderIsNotInitialized = !ServiceProvider.IsInitialized;

            //parce que si on est appelé par un outil qui vient du dossier où l'applicatif
            //est construit => on doit déployer la configuration en appelant l'outil
            //en ligne de commande des outils FW !

            if (isServiceProviderIsNotInitialized)
            {
                ConfigDeployment.DeployClientConfiguration(SetupParameters.Default.Client.RadicalApplication);

                // Appel indispensable Library Rad
                ServiceParametersBase serviceParameters = new ServiceParametersBase(Side.Server);
                // The server-side parameters take IsDebugMode, which comes from the registry flag
                // or Service.Debug, and the overridable LibrariesWithoutContracts, which is null
                // by default.
                serviceParameters.IsDebugMode = IsDebugMode;
                serviceParameters.LibrariesWithoutContracts = LibrariesWithoutContracts;

                ServiceProvider.Initialize(serviceParameters);
            }
        }

        /// <summary>
        /// Initialiser la règle de la chaine de connection
        /// </summary>
        private void InitializeConnectionStringRule()
        {
            // Uses the overridable ConnectionStringRule, which builds a new
            // ConnectionStringRuleBase on each read unless a derived class supplies another.
            ConnectBase.InitializeConnectionStringRule(ConnectionStringRule, true);
        }

        /// <summary>
        /// La règle de la chaine de connection
        /// </summary>
        protected virtual ConnectionStringRuleBase ConnectionStringRule
        {
            get { return new ConnectionStringRuleBase(); }
        }

        private static bool AuthenticationActivated()
        {
            // A missing setting counts as false.
            return SetupParameters.Default.Client.ActivateWebAPIAuthentication.HasValue && SetupParameters.Default.Client.ActivateWebAPIAuthentication.Value;
        }

        internal static bool IsDebugModeActivated()
        {
            // The registry flag wins; otherwise Service.Debug decides when it is set, and an unset
            // value means false.
            if (_isActiveDebugModeRegistry)
            {
                return true;
            }
            else if (SetupParameters.Default.Service.Debug.HasValue)
            {
                return SetupParameters.Default.Service.Debug.Value;
            }
            return false;
        }

        /// <summary>
        /// Est-ce qu'on est en mode debug ?
        /// </summary>
        public static bool IsDebugMode
        {
            get
            {
                return IsDebugModeActivated();
            }
        }

        /// <summary>
        /// Récupérer la liste des librairies qui ne sont pas contratisées
        /// </summary>
        protected virtual Collection<string> LibrariesWithoutContracts
        {
            get
            {
                return null;
            }
        }

        private static void RegisterApplicationResourcesAssemblies()
        {
            // Scans the current assembly's folder and registers unlocalized resource assemblies
            // before localized ones. Files whose names start with ZALNETRO. or IP., in any letter
            // case, are skipped.
            string path = PathUtils.GetCurrentAssemblyPath();
            string[] localizedAssemblyPaths = Directory.GetFiles(path, "*.Res.Localized.dll");
            string[] unlocalizedAssemblyPaths = Directory.GetFiles(path, "*.Res.Unlocalized.dll");

            var assemblyPaths = new List<string>();
            assemblyPaths.AddRange(unlocalizedAssemblyPaths);
            assemblyPaths.AddRange(localizedAssemblyPaths);

            foreach (string assemblyPath in assemblyPaths)
            {
                if (!Path.GetFileName(assemblyPath).StartsWith("ZALNETRO.", StringComparison.OrdinalIgnoreCase) &&
                    !Path.GetFileName(assemblyPath).StartsWith("IP.", StringComparison.OrdinalIgnoreCase))
                {
                    // The key is the file name with ".dll" removed, so App.Res.Localized.dll
                    // registers as App.Res.Localized.
                    ApplicationResources.Instance.RegisterAssembly(assemblyPath, Path.GetFileName(assemblyPath).Replace(".dll", string.Empty));
                }
            }
        }

        private Action<SwaggerDocsConfig> CompleteSwaggerConfiguration(ApiAccessLevel accessLevel)
        {
            // ApiVersionSwaggerConfiguration always returns a delegate, so the other parts are
            // always chained. Using += with a null hook, such as the default SwaggerConfiguration,
            // leaves the chain unchanged, and the parts run in the order they were added.
            Action<SwaggerDocsConfig> swaggerDocConfiguration = ApiVersionSwaggerConfiguration(accessLevel);

            if (swaggerDocConfiguration != null)
            {
                swaggerDocConfiguration += SwaggerBasePathConfiguration();
                swaggerDocConfiguration += SwaggerConfiguration();
                swaggerDocConfiguration += AddOpenApiCommonFilters();
                swaggerDocConfiguration += ProjectGenericSwaggerConfiguration();
            }

            return swaggerDocConfiguration;
        }

        private static Action<SwaggerDocsConfig> SwaggerBasePathConfiguration()
        {
            return swaggerDocsConfig =>
            {
                swaggerDocsConfig.RootUrl(request =>
                {
                    // The root URL is recomputed for each request from scheme, host and port plus
                    // the virtual path root without its trailing slash: a site rooted at /app
                    // gives the authority followed by /app, and one rooted at / gives just the
                    // authority.
                    string baseUrl = request.RequestUri.GetLeftPart(UriPartial.Authority) + request.GetRequestContext().VirtualPathRoot.TrimEnd('/');

                    return baseUrl;
                });
            };
        }

        /// <summary>
        /// Permet de faire correspondre des endpoints à une doc swagger (une version par doc)
        /// </summary>
        private Action<SwaggerDocsConfig> ApiVersionSwaggerConfiguration(ApiAccessLevel docAccessLevel)
        {
            return swaggerDocConfig =>
            {
                // MultipleApiVersions calls this predicate for each endpoint and doc version. An
                // endpoint is listed only if its access level is high enough, it is not deprecated
                // in a Public-or-higher doc, and its version group matches.
                swaggerDocConfig.MultipleApiVersions(
                    (apiDesc, version) =>
                    {
                        //On check d'abord le niveau d'accès, pas la peine d'aller plus loin en cas de mauvais niveau d'accès
                        if (DoesTheApiHaveALowerAccessibilityLevel(docAccessLevel, apiDesc))
                        {
                            return false;
                        }
                        //seuls les endpoints non deprecated sont renseignés dans la doc marketplace (sinon vers la doc intranet)
                        if (docAccessLevel >= ApiAccessLevel.Public && apiDesc.IsDeprecated())
                        {
                            return false;
                        }

                        string apiDescVersion;

                        VersionedApiDescription versionedApiDescription = apiDesc as VersionedApiDescription;
                        if (versionedApiDescription != null)
                        {
                            // The versioned explorer's group name is compared case-insensitively
                            // with the doc's version; descriptions that are not versioned are
                            // treated as "v1".
                            apiDescVersion = versionedApiDescription.GroupName;
                        }
                        else
                        {
                            apiDescVersion = "v1";
                        }
                        return String.Equals(apiDescVersion, version, StringComparison.OrdinalIgnoreCase);
                    },
                    SwaggerVersionInfoBuilderConfiguration()
                );
            };
        }

        private bool DoesTheApiHaveALowerAccessibilityLevel(ApiAccessLevel docAccessLevel, ApiDescription apiDesc)
        {
            // Returns true when the doc's level is above the endpoint's level in enum order, which
            // hides the endpoint from that doc. As far as access goes, an endpoint appears in docs
            // of its own level and of every lower level.
            return docAccessLevel > DefineApiControllerAccessLevel(SwaggerDefaultApiAccessLevel(), apiDesc);
        }

        /// <summary>
        /// Identifier le niveau d'accessibilité cible
        /// </summary>
        private static ApiAccessLevel DefineApiControllerAccessLevel(ApiAccessLevel defaultApiAccessLevel, ApiDescription apiDesc)
        {
            ApiAccessLevel apiAccessLevel = defaultApiAccessLevel;
            // Only the action's ApiAccessLevelAttribute is read, and the attribute allows one per
            // method. Without it, SwaggerDefaultApiAccessLevel applies, which is Private unless
            // overridden.
            Collection<ApiAccessLevelAttribute> apiAccessLevels = apiDesc.ActionDescriptor.GetCustomAttributes<ApiAccessLevelAttribute>();

            if (apiAccessLevels.Any())
            {
                apiAccessLevel = apiAccessLevels.First().AccessLevel;
            }
            return apiAccessLevel;
        }

        /// <summary>
        /// Configuration de la configuration Swagger à partir des annotations validées par le projet derrière
        /// </summary>
        public virtual Action<SwaggerDocsConfig> SwaggerConfiguration()
        {
            // Null by default; the += chaining in CompleteSwaggerConfiguration skips it.
            return null;
        }

        /// <summary>
        /// Configuration de la documentation associée à l'endpoint 
        /// </summary>
        public virtual Action<VersionInfoBuilder> SwaggerVersionInfoBuilderConfiguration()
        {
            // Returns an empty action by default; it is passed straight to MultipleApiVersions for
            // every doc.
            return (vc) => { };
        }

        /// <summary>
        /// Niveau d'accessibilité par défaut des endpoints (Private par défaut)
        /// </summary>
        public virtual ApiAccessLevel SwaggerDefaultApiAccessLevel()
        {
            // Also used for endpoints without an ApiAccessLevelAttribute, which with this default
            // appear only in docs whose level is not above Private.
            return ApiAccessLevel.Private;
        }

        private static Action<SwaggerDocsConfig> AddOpenApiCommonFilters()
        {
            return swaggerDocsConfig =>
            {
                // These filters are added to every access level's doc.
                swaggerDocsConfig.OperationFilter<AddAuthorizationDescriptions>();
                swaggerDocsConfig.OperationFilter<SwaggerParameterAttributeFilter>();
                swaggerDocsConfig.SchemaFilter<JsonPatchDocumentSchemaFilter>();
            };
        }

        /// <summary>
        /// Possibilité de pouvoir rajouter des informations complémentaires sur l'identification des endpoints
        /// </summary>
        protected virtual Action<SwaggerDocsConfig> ProjectGenericSwaggerConfiguration()
        {
            return swaggerDocsConfig =>
            {
            };
        }

        /// <summary>
        /// permet de paramétrer la documentation une fois qu'elle est générée
        /// </summary>
        public virtual Action<SwaggerUiConfig> SwaggerUiConfiguration()
        {
            // Null by default, and passed to EnableSwaggerUi for each access level's UI route.
            return null;
        }

        private static void ReferenceEndpoints(HttpConfiguration config)
        {
            string apiBaseAddress = SetupParameters.Default.Client.WebApiBaseAddress;
            IApiExplorer apiExplorer = config.Services.GetApiExplorer();

            // Referencing is skipped silently unless both base addresses are set and an API
            // explorer is registered.
            if (!string.IsNullOrEmpty(apiBaseAddress) && apiExplorer != null && !string.IsNullOrEmpty(SetupParameters.Default.Client.ApplicationDirectoryBaseAddress))
            {
                ApiEndpointCollectionBuilder apiEndpointCollectionBuilder = new ApiEndpointCollectionBuilder(apiBaseAddress, apiExplorer);
                ApiEndpointCollection apiEndpointCollection = apiEndpointCollectionBuilder.Build();

                // An empty endpoint list is only traced, not sent.
                if (!apiEndpointCollection.requests.Any())
                {
                    Trace.WriteLine("No API endpoints found !");
                }
                else
                {
                    // The resource identifier is ApplicationName and Version joined by a dot.
                    string resourceIdentifier = ConfigDeployment.ApplicationInformations.ApplicationName + "." + ConfigDeployment.ApplicationInformations.Version;
                    string applicationDirectoryUri = SetupParameters.Default.Client.ApplicationDirectoryBaseAddress + _applicationDirectoryRoutePrefix;

                    Referencing.Referencing referencing = new Referencing.Referencing(apiEndpointCollection, applicationDirectoryUri, resourceIdentifier);
                    referencing.Send();
                }
            }
        }
    }
}
