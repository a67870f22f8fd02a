using System;
using System.IO;
using System.Security.Principal;
using Lanlavik.MicrosoftAzure;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Security;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Diagnostics;
using Lanlavik.Diagnostics.Tracing;
using Lanlavik.Configuration;
using Lanlavik.IO;
using Lanlavik.Data.Deployment;
using Lanlavik.Progiciel.Configuration;
using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.Progiciel.Data.Licence;
using Lanlavik.Progiciel.Data.Domain;
using System.Collections.Generic;
using Lanlavik.Progiciel.Data;
using Lanlavik.Progiciel.Security;
using Lanlavik.Progiciel.Authentication;
using Lanlavik.Progiciel.Data.Documents.ViewerAddress;
using Lanlavik.Progiciel.Data.Documents.PlatformAddress;
using Lanlavik.Progiciel.Startup.Contracts;
using System.Xml;
using Lanlavik.Progiciel.ServiceModel.Runtime;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>
    /// Base for a service application.
    /// </summary>
    public class ServiceApplication : ServiceApplicationBase, IDomainInitialization, IOnAuthenticationChecksStrategy
    {
        /// <summary>
        /// The application name is read from the config file once per process, on first use. If
        /// that read throws, Lazy caches the exception, and ObtainApplicationName returns empty
        /// every time after that.
        /// </summary>
        private static readonly Lazy<string> _applicationName = new Lazy<string>(() => LoadApplicationName());
        private IServiceApplicationParametersBase _serviceApplicationParameters;
        private IDomainInitServiceApplicationParameters _domainInitializationParameters;
        private IOnAuthenticationChecksStrategyParameters _onAuthenticationChecksStrategyParameters;
        /// <summary>
        /// This is set only when the domain-based rule is installed. CheckContext then uses the
        /// domain location cache instead of scanning the data sources.
        /// </summary>
        private bool _seeksDatabaseWithCurrentDomain;
        
        /// <summary>
        /// Gets a reference on service behaviors and other settings.
        /// </summary>
        public override IServiceApplicationParametersBase ServiceApplicationParameters
        {
            get
            {
                // The default is created on first read unless a subclass or an internal caller has
                // already assigned one.
                if (_serviceApplicationParameters == null)
                {
                    _serviceApplicationParameters = new ServiceApplicationParameters();
                }

                return _serviceApplicationParameters;
            }
            internal set => _serviceApplicationParameters = value;
        }

        /// <summary>
        /// Gets/sets a reference on domain initialization parameters.
        /// </summary>
        public virtual IDomainInitServiceApplicationParameters DomainInitServiceApplicationParameters
        {
            get
            {
                if (_domainInitializationParameters == null)
                {
                    _domainInitializationParameters = new DomainInitServiceApplicationParameters();
                }

                return _domainInitializationParameters;
            }
            internal set => _domainInitializationParameters = value;
        }

        /// <summary>
        /// Gets/sets a reference on the checks made after the opening of the new domain's context.
        /// </summary>
        public virtual IOnAuthenticationChecksStrategyParameters OnAuthenticationChecksStrategyParameters
        {
            get
            {
                if (_onAuthenticationChecksStrategyParameters == null)
                {
                    _onAuthenticationChecksStrategyParameters = new OnAuthenticationChecksStrategyParameters();
                }

                return _onAuthenticationChecksStrategyParameters;
            }
            internal set => _onAuthenticationChecksStrategyParameters = value;
        }
        
        /// <summary>
        /// Gets the SQL requests in order to initialize a domain.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<string> DataBaseInitializationSqlRequests => DomainInitServiceApplicationParameters.DataBaseInitializationSqlRequests;

        /// <summary>
        /// Gets the Business result of Initialize all data bases of a domain.
        /// </summary>
        /// <param name="dbCreationContext"><see cref="DataBaseCreationContext"/> used to create domain database.</param>
        /// <param name="dataSource">The datasource name on which the database will be created.</param>
        /// <param name="logicalDataBaseName">The logical database name without radical.</param>
        /// <returns>a <see cref="BusinessResult"/> where extended description contains a list of string of sql requests.</returns>
        public virtual BusinessResult GetDataBaseInitializationByCode(DataBaseCreationContext dbCreationContext, string dataSource, string logicalDataBaseName) =>
            DomainInitServiceApplicationParameters.GetDataBaseInitializationByCode(dbCreationContext, dataSource, logicalDataBaseName);

        /// <summary>
        /// Gets the SQL requests of initialize all data bases of a domain.
        /// </summary>
        /// <param name="dbCreationContext"><see cref="DataBaseCreationContext"/> used to create domain database.</param>
        /// <returns>List of sql requests.</returns>
        public virtual IEnumerable<string> GetDataBaseInitializationSqlRequests(DataBaseCreationContext dbCreationContext) =>
            DomainInitServiceApplicationParameters.GetDataBaseInitializationSqlRequests(dbCreationContext);

        /// <summary>
        /// Gets the strategy of the database creation.
        /// </summary>
        public virtual DataBaseCreationMode ApplicationDataBaseCreationMode => DomainInitServiceApplicationParameters.ApplicationDataBaseCreationMode;

        /// <summary>
        /// Gets the reference files of the database creation.
        /// </summary>
        /// <param name="dbCreationContext">The database creation context.</param>
        /// <returns><see cref="DataBaseFiles"/> if exist and settings are defined, <value>null</value> otherwise.</returns>
        public virtual DataBaseFiles GetApplicationDataBaseReferenceFiles(DataBaseCreationContext dbCreationContext) => DomainInitServiceApplicationParameters.GetApplicationDataBaseReferenceFiles(dbCreationContext);

        /// <summary>
        /// Gets the reference files of the database creation.
        /// </summary>
        public virtual DataBaseFiles ApplicationDataBaseReferenceFiles => DomainInitServiceApplicationParameters.ApplicationDataBaseReferenceFiles;

        /// <summary>
        /// Allow to check if the specified domain is initialized.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <param name="br">The result to filled with some informations.</param>
        /// <returns><value>true</value> if the domain is initialized.</returns>
        public virtual bool IsApplicationDomainInitialized(int domainId, out BusinessResult br) => OnAuthenticationChecksStrategyParameters.IsApplicationDomainInitialized(domainId, out br);

        /// <summary>
        /// Gets whether or not the allocation of the secondary domain data sources follows the primary data source's one.
        /// </summary>
        public virtual bool SeeksDatabaseWithCurrentDomain() => true;

        /// <summary>
        /// Sets the connection string rule to have a set "plan B" affectation of data source connections to production sql servers
        /// i.e fallback strategy
        /// </summary>
        public virtual bool UseFallBackDataSourceConnectionStringRule() => true;

        /// <summary>
        /// Gets a reference on your own implementation of UserDirectory for client's AD integration.
        /// </summary>
        public virtual UserDirectoryBase CustomUserDirectory => ((IServiceApplicationParameters)ServiceApplicationParameters).CustomUserDirectory;

        /// <summary>
        /// Performs the checks made after the authentication of a user.
        /// </summary>
        /// <param name="authenticatedUser">The authenticated user.</param>
        /// <param name="br">The result to filled with some informations.</param>
        /// <returns><value>true</value> if the checks succeeded.</returns>
        public virtual bool AfterAuthentication(User authenticatedUser, out BusinessResult br) => OnAuthenticationChecksStrategyParameters.AfterAuthentication(authenticatedUser, out br);

        /// <summary>
        /// Gets whether an active maintenance must be checked after authentication.
        /// </summary>
        internal virtual bool CheckActiveMaintenanceAfterAuthentication() => OnAuthenticationChecksStrategyParameters.CheckActiveMaintenanceAfterAuthentication();

        /// <summary>
        /// Initialize the service provider.
        /// </summary>
        protected override void InitializeServiceParameters()
        {
                // The service provider must be initialized before the config directory is assigned
                // and before the authentication provider is registered, because both depend on it.
                var serviceParameters = new ServiceParameters(Lanlavik.ServiceModel.Configuration.Side.Server)
                {
                    IsDebugMode = IsDebugMode,
                    LibrariesWithoutContracts = LibrariesWithoutContracts
                };
                ServiceProvider.Initialize(serviceParameters);

                // #Lanlavik.Progiciel.Configuration doit être initialisé avant que la mise à jour soit appelée dans #ApplyConfiguration()
                // #Se résoudra en hardcodant le chemin pour ce seul paramètre dans la cible serveur puisque le chemin local et le chemin distant sont les seuls qu'on connaisse pour cet exe
                ApplicationInformations.ApplicationServiceConfigDirectoryPath = SetupParameters.Default.Service.ServicesParamsDirectoryPath;            
                
                // This registration is what allows tenant schemes to be resolved from contexts by
                // AuthenticationInfoProvider.
                GlobalAuthenticationInfoProvidersCollection.Instance.RegisterAuthenticationInfoProvider(new AuthenticationInfoProvider());
        }

        /// <summary>
        /// Start.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // The custom directory is loaded only when the setting is "Custom", compared without
            // case. The default CustomUserDirectory throws, so in that case a subclass must
            // override it.
            if (string.Equals(SetupParameters.Default.Service.UserDirectoryType, Data.Authentication.UserDirectoryType.Custom.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                UserDirectoryManager.LoadUserDirectoryService(CustomUserDirectory);
            }
            
            if (IsDebugMode)
                Lanlavik.Diagnostics.Trace.WriteLine("ServiceApplication.Start()", TraceLevel.Info);

            // Important to call before constructors of data source creator in case of SQL logs
            DefaultLicenceKeys.SetDefaultLicenceKeys();
            ConfigureIdentityProvider();
            ConfigureDocumentPlatformAddressProvider();
        }

        private static void ConfigureIdentityProvider()
        {
            IdentityFactory.Instance.Register<ServiceIdentityProvider>();
        }

        private static void ConfigureDocumentPlatformAddressProvider()
        {
            DocumentPlatformAddressFactory.Instance.Register<ClientDocumentPlatformAddressProvider>();
            DocumentViewerAddressFactory.Instance.Register<ClientDocumentViewerAddressProvider>();
        }

        protected override void InitializeConnectionStringRule()
        {
            base.InitializeConnectionStringRule();

            // A setting that is missing counts as false, so the domain-based rule is used unless
            // the setting is explicitly true.
            bool forceDefaultDBConnectionStrings = SetupParameters.Default.Service.ForceDefaultDBConnectionStrings.HasValue && SetupParameters.Default.Service.ForceDefaultDBConnectionStrings.Value;
            if (!forceDefaultDBConnectionStrings)
            {
                // Check can be cascaded and data source must be set to empty if data source name did not found on development sql instance
                // so we have to store Key property make sure to re-init ConnectionStringRule in order that data source is found again.
                if (SeeksDatabaseWithCurrentDomain())
                {
                    var domainConnectionStringRule = DomainConnectionStringRule.Instance;
                    // When the forced default rule is used, or when SeeksDatabaseWithCurrentDomain
                    // returns false, this flag stays false and CheckContext always scans the SQL
                    // data sources.
                    _seeksDatabaseWithCurrentDomain = true;

                    // This crappy code is needed while the development sql server is not transported anywhere, because of the conservation of the ".\EAX" datasource
                    // which crashes if no data source exists in ConnBase.xml for plateform servers.
                    // We do not want to load preferedaccessmode, that's why we put in private.
                    if (UseFallBackDataSourceConnectionStringRule())
                    {
                        try
                        {
                            domainConnectionStringRule.ClearDataSourceInDefaultConnectionStringLocally = true;
                            // PreferOldSqlServerVersion is passed as a delegate, so it is
                            // evaluated per use and follows the current service context.
                            ConnectBase.InitializeConnectionStringRule(new PreferedSqlServerVersionConnectionStringRule(domainConnectionStringRule) { IsOldSqlServerVersionPreferred = PreferOldSqlServerVersion });
                        }
                        catch (DBConnectionException) // throws specifically from searching DataSource property.
                        {
                            // We initialize by using default settings
                            ConnectBase.InitializeConnectionStringRule(domainConnectionStringRule);
                        }
                    }
                    else
                    {
                        ConnectBase.InitializeConnectionStringRule(domainConnectionStringRule);
                    }
                }
            }
            else
            {
                ConnectBase.InitializeConnectionStringRule(new ConnectionStringRuleBase());
            }
        }

        /// <summary>
        /// Indicates if the application prefers Sql Version old or not.
        /// </summary>
        private static bool PreferOldSqlServerVersion()
        {
            if (ServiceContext.Current != null)
            {
                return ServiceContext.Current.PreferOldSqlVersion;
            }

            // Outside a service context, the command-line setting decides. Its Value is read
            // without a HasValue check.
            return CommandLineParameters.Default.DomainInitialization.InitDomainInOldVersion.Value;
        }

        internal override List<string> GetCacheConnectionStrings()
        {
            var cache = new List<string>();
            var list = ConnectBase.ConnectionStringRule.GetCachedConnectionStrings();
            foreach (var cnx in list)
                cache.Add(cnx);
            return cache;
        }
        public static bool CheckContextStatic(ExternalContextV1 externalContext)
        {
            return ServiceApplicationBase.Instance.CheckContext(externalContext);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override bool CheckContext(ExternalContextV1 externalContext)
        {
            DomainLocation dc = null;
            bool result = false;
            bool isLocal = true;
            try
            {
                // The hosting type is parsed from its string form. Any failure falls back to
                // local, which forces the data-source scan path below.
                var hostingType = EnumHelper.GetValueOfEnum<HostingType>(SetupParameters.Default.Service.HostingType.ToString());
                isLocal = hostingType != HostingType.Cloud;
            }
            catch (Exception ex)
            {
                // catch useless: Fore some reasons the Lanlavik.ServiceModel.Configuration.dll cannot be loaded
                isLocal = true; 
                if (IsDebugMode)
                    Lanlavik.Diagnostics.Trace.Write(ex, "CheckContext(ExternalContextV1)", TraceLevel.Info, ExceptionUserImpact.None);
            }
            // Only cloud hosting with the domain rule uses the cache lookup. A SqlHelperException
            // there makes the context invalid instead of falling back to the scan.
            if (_seeksDatabaseWithCurrentDomain && !isLocal)
            {
                try
                {
                    dc = DomainConnectionStringRule.GetDomainLocationCacheEntry(externalContext.DomainId, externalContext.DataSetLabel);
                }
                catch (SqlHelperException ex)
                {
                    if (IsDebugMode)
                    {
                        Lanlavik.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ServiceApplication.CheckContext : SqlHelperException levée par l'appel au cache des domaines : {0}", ex.ToString()), TraceLevel.Info);
                    }

                    dc = null;
                }
            }
            else
            {
                var sqlServerNames = SqlHelper.GetDataSources();
                dc = DomainSqlHelper.GetApplicationDomain(sqlServerNames, ConfigurationDeployment.ApplicationInformations.ApplicationName, externalContext.DataSetLabel, externalContext.DomainId);
            }
            
            // A context is valid only if its domain is found and its database version is
            // compatible.
            result = (dc != null && IsBaseCompatible(dc.VersionBase));

            if (IsDebugMode)
            {
                Lanlavik.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "ServiceApplication.CheckContext : externalContext.DomainId={0}, externalContext.DataSetLabel={1}, DomainLocation found?={2}, DomainLocation.VersionBase={3}, IsBaseCompatible={4}", externalContext.DomainId, externalContext.DataSetLabel, dc != null, (dc != null && dc.VersionBase != null) ? dc.VersionBase : string.Empty, dc != null ? result.ToString() : string.Empty), TraceLevel.Info);
            }

            return result;
        }

        /// <summary>
        /// Gets the Azure client id of the application.
        /// </summary>
        public virtual string ApplicationAzureClientId { get; }

        /// <summary>
        /// Gets the Azure client id of the application used outside the production environment.
        /// Default value is empty to be used only by application that uses TEST azure databases
        /// </summary>
        public virtual string ApplicationAzureClientIdForTest { get; }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ServiceApplication()
        {
            FrameworkResources.Instance.RegisterAssembly("IP.Res.Localized.Dll", "Lanlavik.Progiciel.Res.Localized");
            // This runs in the base constructor, so subclass overrides see their fields not yet
            // initialized.
            InitializeAppInsightsLogNotifications();

            var targetEnvironment = EnvironmentVariableHelper.Get("IP.Test.RuntimeEnvironment");
            // Only an empty value or "PROD", compared without case, selects the production client
            // id. Any other environment name uses the test id.
            var appAzureClientId = !(string.IsNullOrEmpty(targetEnvironment) || string.Equals(targetEnvironment, "PROD", StringComparison.CurrentCultureIgnoreCase))
                ? this.ApplicationAzureClientIdForTest
                : this.ApplicationAzureClientId;            
            // Both ids are empty by default, so Azure authentication is initialized only when a
            // subclass supplies one.
            if(!string.IsNullOrEmpty(appAzureClientId))
                AzureAuthenticationHelper.Initialize(appAzureClientId);
        }

        protected sealed override TraceContext CommonApplicationInformationsForLog
        {
            get
            {
                // Failures are caught at each step, so building log context never throws. A
                // failure is recorded in the unavailability reason instead.
                var commonApplicationInformationsForLog = base.CommonApplicationInformationsForLog;
                try
                {
                    if (ServiceContext.Current != null)
                    {
                        commonApplicationInformationsForLog.AppInsightsFolder = ServiceContext.Current.AppInsightsFolder;
                        commonApplicationInformationsForLog.IsCurrentContextAvailable = true;
                        if (!string.IsNullOrEmpty(ServiceContext.Current.ClientId))
                        {
                            commonApplicationInformationsForLog.ClientId = ServiceContext.Current.ClientId;
                        }
                        // ObtainDomainId returns -1 when no domain is set.
                        commonApplicationInformationsForLog.DomainId = ObtainDomainId();
                        commonApplicationInformationsForLog.CurrentCulture = ServiceContext.Current.Language;
                        commonApplicationInformationsForLog.ApplicationUserId = !string.IsNullOrEmpty(ServiceContext.Current.UserId) ? ServiceContext.Current.UserId : "Non authentifié";
                    }
                    else
                    {
                        commonApplicationInformationsForLog.IsCurrentContextAvailable = false;
                        commonApplicationInformationsForLog.CurrentContextUnavailabilityReason = "Le contexte de l'application hébergeur de service est inaccessible.";
                    }

                    commonApplicationInformationsForLog.ApplicationName = ObtainApplicationName();
                    commonApplicationInformationsForLog.ApplicationVersion = ObtainApplicationVersion();
                }
                catch (Exception ex)
                {
                    commonApplicationInformationsForLog.IsCurrentContextAvailable = false;
                    commonApplicationInformationsForLog.CurrentContextUnavailabilityReason = $"Erreur lors de la récupération du contexte applicatif côté Service";
                    if (Trace.CurrentTraceLevel == TraceLevel.Debug)
                    {
                        // The stack trace is appended only at Debug trace level, so that normal
                        // logs stay short.
                        commonApplicationInformationsForLog.CurrentContextUnavailabilityReason += $" ({ex.Message}) :\r\n{ex.StackTrace}";
                    }
                }

                try
                {
                    commonApplicationInformationsForLog.WindowsUserId = WindowsIdentity.GetCurrent().Name;
                }
                catch (Exception ex)
                {
                    commonApplicationInformationsForLog.WindowsUserId = $"Erreur lors de la récupération de l'identifiant de l'utilisateur Windows";
                    if (Trace.CurrentTraceLevel == TraceLevel.Debug)
                    {
                        commonApplicationInformationsForLog.WindowsUserId += $" ({ex.Message}) :\r\n{ex.StackTrace}";
                    }
                }

                return commonApplicationInformationsForLog;
            }
        }

        protected static void InitializeAppInsightsLogNotifications()
        {
            // Avoid calling context outside async local context (ServiceProvider at initialization time)
            var applicationName = ObtainApplicationName();
            var applicationVersion = ObtainApplicationVersion();
            var domainId = ObtainDomainId();
            
            // Enable logging
            AppInsightsTraceListener.IsAppInsightsTraceLogEnabled = true;
            AppInsightsTraceListener.UseAsyncLocalConfiguration = true;

            int notificationLevel = SetupParameters.Default.Diagnostic.AppInsightsNotificationLevel.Value;
            if (DiagnosticsParameters.Default.RemoteConfiguration.AppInsights.NotificationsLevel.HasValue)
            {
                // A remote level, when present, overrides the local setup value. The local value
                // is read with Value and so must be set.
                notificationLevel = DiagnosticsParameters.Default.RemoteConfiguration.AppInsights.NotificationsLevel.Value;
            }

            // Define instrumentation key getter
            AppInsightsTraceListener.CurrentTraceLevel = (AppInsightsNotificationTraceLevel)notificationLevel;
            string instrumentationKey = SetupParameters.Default.Service.AppInsightsInstrumentationKey;
            if (DiagnosticsParameters.Default.RemoteConfiguration.AppInsights.InstrumentationKey.IsNotNullOrEmpty())
            {
                // An empty remote key keeps the local instrumentation key.
                instrumentationKey = DiagnosticsParameters.Default.RemoteConfiguration.AppInsights.InstrumentationKey;
            }
            AppInsightsTraceListener.AppInsightsInstrumentationKey = instrumentationKey;

            // Hookup AppInsightsTraceListener, required to take into account forced disk settings
            AppInsightsTraceListener.Initialize(applicationName, applicationVersion, domainId, UserInformations.UserComputerApplicationDirectoryPath, RuntimeEnvironmentHelper.IsTestEnvironment);
        }

        protected static string ObtainApplicationName()
        {
            string value = string.Empty;
            try
            {
                value = _applicationName.Value;
            }
            catch (Exception) { }

            return value;
        }

        private static string LoadApplicationName()
        {
            var filePath = Path.Combine(PathUtils.GetCurrentAssemblyPath(), $"{SetupParameters.Default.Service.ConfigFilePrefix}.Servicemodel.Application.config");

            using (var reader = new XmlTextReader(filePath) { XmlResolver = null })
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("application", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // <application name="Ai" factory="Ai.ServiceFactory" />
                        return reader[ConstClass.AttributeName];
                    }
                }
            }

            // An empty string is returned when the config file has no application element. A
            // missing file throws, and ObtainApplicationName swallows that.
            return string.Empty;
        }

        protected static string ObtainApplicationVersion()
        {
            string value = string.Empty;
            Exception exception = null;
            try
            {
                // The version is the deployment version followed by the layer revision, for
                // example 5.2 and 31 give "5.2.31". Only a NullReferenceException is caught,
                // giving an empty string.
                value = $"{ConfigurationDeployment.ApplicationInformations.Version}.{LayerDescription.RevisionNumberForCurrentLayer.ToString(System.Globalization.CultureInfo.InvariantCulture)}"; // Force a field in Lanlavik.Progiciel.config to override Product version in AssemblyInfo.cs
            }
            catch (NullReferenceException ex)
            {
                exception = ex;
            }

            return value;
        }

        protected static int ObtainDomainId()
        {
            int domainId = -1;
            try
            {
                if (ServiceContext.Current != null)
                {
                    // -1 means no domain, so it is left as the default even when it is present.
                    if (ServiceContext.Current.DomainId != -1)
                    {
                        domainId = ServiceContext.Current.DomainId;
                    }
                }
            }
            catch (InitializeServiceProviderException) { }

            return domainId;
        }

        bool IOnAuthenticationChecksStrategy.CheckActiveMaintenanceAfterAuthentication() => CheckActiveMaintenanceAfterAuthentication();
    }
}
