using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.ServiceModel.Description;
using System.Text.RegularExpressions;
using System.Threading;

using Lanlavik.Collections;
using Lanlavik.Configuration;
using Lanlavik.Configuration.ExtensionMethods;
using Lanlavik.ComponentModel;
using Lanlavik.Data;
using Lanlavik.Data.Internal.ServiceModel;
using Lanlavik.Data.SqlClient;
using Lanlavik.Diagnostics;
using Lanlavik.Diagnostics.Tracing;
using Lanlavik.IO;
using Lanlavik.Platform;
using Lanlavik.Progiciel.Configuration;
using Lanlavik.Reflection;
using Lanlavik.Runtime;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Activation.Configuration;
using Lanlavik.ServiceModel.ApplicationDirectory;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.WCFConfiguration;
using Lanlavik.ServiceModel.Configuration.WCFConfiguration.Binding;
using Lanlavik.ServiceModel.Policy.WCF;
using Lanlavik.ServiceModel.Policy.WCF.IM;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Lanlavik.SqlManager;
using Lanlavik.SqlManager.Configuration;

namespace Lanlavik.ServiceModel
{
	/// <summary>
	/// Classe servant à accéder aux informations de l'application de services.
	/// </summary>
	[ EditorBrowsable(EditorBrowsableState.Never) ]
	public class ServiceApplicationBase : IObjectProviderOwner
	{
		/// <summary>
		/// Paramètres de la configuration
		/// </summary>
		private IServiceApplicationParametersBase _serviceApplicationParameters = null;
		/// <summary>
		/// Retourne ou affecte les paramètres de la configuration
		/// </summary>
		public virtual IServiceApplicationParametersBase ServiceApplicationParameters
		{
			get
			{
				// The default is created on first read, so a null set through the internal setter
				// is replaced by a fresh default on the next read.
				if (_serviceApplicationParameters == null)
					_serviceApplicationParameters = new ServiceApplicationParametersBase();
				return _serviceApplicationParameters;
			}
			internal set
			{
				_serviceApplicationParameters = value;
			}
		}

		/// <summary>
		/// Indique si le code est compilé en mode débug développeur (Debug Configuration ou DEBUG_DEV compilation constant define). Attention, il ne faut pas confondre IsDebugDevMode avec IsDebugMode (prise en compte informations de debug).
		/// </summary>
		private static readonly bool _isDebugDevMode = false;
		/// <summary>
		/// Indique si le code est compilé en mode débug développeur (Debug Configuration ou DEBUG_DEV compilation constant define). Attention, il ne faut pas confondre IsDebugDevMode avec IsDebugMode (prise en compte informations de debug).
		/// </summary>
		public bool IsDebugDevMode
		{
			get
			{
				return _isDebugDevMode;
			}
		}

		/// <summary>
		/// Indique si le service a été lancé en mode debug WEB (/debug:web).
		/// </summary>
		private static bool _isDebugWebMode = false;
		/// <summary>
		/// Indique si le service a été invoqué dans le cadre d'une étape d'un scénario de test interne aux tests SonarQube (cf TestBeforeStep et TestAfterStep de la classe ScenarioSetupStepHelper).
		/// Cet indicateur ne commprends absolument aucun autre sémantique que celle-ci.
		/// L'emploi de cet indicateur est à éviter le plus possible (surtout en partage de serveur).
		/// La seule raison pour laquelle il a du être créé est que ce parcours peut dans certaines situations ne pas aller jusqu'à être exécuté dans le contexte d'opération interne de ServiceModel (invocation directe de fonctions).
		/// </summary>
		[ThreadStatic]
		internal static bool IsInTestMode = false;
		/// <summary>
		/// Indique si le service a été lancé en mode debug WEB (/debug:web).
		/// </summary>
		public bool IsDebugWebMode
		{
			get
			{
				return _isDebugWebMode;
			}
			internal set
			{
				// The backing field is static, so setting this through any instance changes it for
				// all of them.
				_isDebugWebMode = value;
			}
		}

		/// <summary>
		/// Instance de classe ServiceApplicationBase d'ZALNETRO.
		/// </summary>
		private static ServiceApplicationBase _instanceServiceApplicationBase = null;

		/// <summary>
		/// Nom complet de la classe de base d'application de services.
		/// </summary>
		internal static string ServiceApplicationBaseAlmostFullName { get; set; }

		/// <summary>
		/// Vaut vrai si Le Mode Debug a été activé en Registre (LanlavikDebug dans la branche clé Lanlavik).
		/// </summary>
		private static readonly bool _isActiveDebugModeRegistry = DebugSetting.IsActiveDebugModeRegistry;

		/// <summary>
		/// Initialise les indicateurs de mode debug issus de la ligne de commande.
		/// </summary>
		static ServiceApplicationBase()
		{
			// The field initializers give false first; the command line overrides both flags here,
			// once per AppDomain.
			_isDebugDevMode = CommandLineHelper.IsDebugDevMode();
			_isDebugWebMode = CommandLineHelper.IsDebugWebMode();
			// This runs in the static constructor, so the switch is set before any instance, and
			// so before any pipe endpoint, is created. AppContext switches may be cached by the
			// framework on first read, so setting it later may not take effect.
			AppContext.SetSwitch("Switch.System.ServiceModel.UseSha1InPipeConnectionGetHashAlgorithm", true);
		}

		/// <summary>
		/// Obtient ou définit le type de la classe de base d'application de services courante.
		/// </summary>
		internal static Type StartingType { get; set; }

		/// <summary>
		/// Indique s'il faut activer les informations de debug pour le service en cours onfigurés dans le fichier
		/// PrecisionReference.PrecisionManager.Configuration.xml du dossier de configuration (Config).
		/// </summary>
		protected internal static bool IsDebugModeActivate()
		{
			// The registry flag is read once, when the type is initialized, while the setup value
			// is read on every call. A missing setup value counts as false.
			return _isActiveDebugModeRegistry || SetupParameters.Default.Service.Debug.GetValueOrDefault(false);
		}

		/// <summary>
		/// Retourne une instance de règle de connexion pour accéder aux informations de la base de données en cours,
		/// même si cette base n'a jamais été référencée dans la table des Sites de votre Directory.
		/// </summary>
		/// <returns></returns>
		public virtual ConnectionStringRuleBase BuildTemporaryLocateDataSourceByBaseNameConnectionStringRule()
		{
			// A new rule is built on each call when the current context names a database;
			// otherwise the shared default rule is returned.
			if (ServiceContextBase.Current != null && !EnumerableHelper.IsNullOrEmpty(ServiceContextBase.Current.DataBaseName))
				return new TryLocateDatabaseConnectionStringRule(ServiceContextBase.Current.DataBaseName, ConnectBase.ConnectionStringRule);

			return ConnectBase.ConnectionStringRule;
		}

		/// <summary>
		/// Retourne la référence à l'application d'hébergement des services (peut être nulle si application inconnue).
		/// </summary>
		internal static ServiceApplicationBase Instance
		{
			get
			{
				if (_instanceServiceApplicationBase == null)
				{
					if (StartingType == null)
					{
						if (ServiceApplicationBaseAlmostFullName == null)
						{
							Trace.WriteLine("ServiceApplicationBase.instance : Aucun type de classe ServiceApplication n'a été défini ou résolu. Impossible d'instancier la classe d'application de services.", TraceLevel.Error);
							return null;
						}
						// The resolved type is kept in StartingType, so the lookup by name happens
						// at most once per successful resolution.
						StartingType = Type.GetType(ServiceApplicationBaseAlmostFullName);
					}

					// The instance is stored before RegisterProviderTypes runs, so an override
					// that reads Instance again gets this same object instead of building another
					// one. Null is returned only when neither StartingType nor the type name has
					// been set.
					_instanceServiceApplicationBase = Activator.CreateInstance(StartingType) as ServiceApplicationBase;
					_instanceServiceApplicationBase.RegisterProviderTypes();
				}

				return _instanceServiceApplicationBase;
			}
		}

		/// <summary>
		/// Méthode virtuelle appelée au démarage de l'instanciation de ServiceApplicationBase qui permet d'enregistrer les types fournis par ObjectProvider utilisable pour la résolution de
		/// d'instance (référentiel D.I.). Cette méthode n'est pas obligatoirement appelée dans votre Global.Sevices pour les services Web. Dans ce cas, il faut enregistrer
		/// les services avec les méthodes de l'ObjectProvider directement depuis votre Global.Services.
		/// </summary>
		protected virtual void RegisterProviderTypes()
		{
		}

		/// <summary>
		/// Constructeur de ServiceApplicationBase
		/// </summary>
		public ServiceApplicationBase()
		{
			// The framework resource assemblies are registered before trace setup, so messages
			// logged during setup can be resolved.
			FrameworkResources.Instance.RegisterAssembly("ZALNETRO.Res.Unlocalized.Dll", "Lanlavik.Res.Unlocalized");
			FrameworkResources.Instance.RegisterAssembly("ZALNETRO.Res.Localized.Dll", "Lanlavik.Res.Localized");

			InitializeApplicationTrace();

			// Scopes are passed in this order, Service before Instance.
			ObjectScope[] scopeSequence = { ObjectScope.Service, ObjectScope.Instance };
			_context = new ObjectContext(this, scopeSequence);
			// EnableSQLInformation is static, so each construction turns SQL trace details off for
			// the whole process.
			TraceContext.EnableSQLInformation = false;

		}

		/// <summary>
		/// Initialisation du <see cref="Trace"/> de l'application
		/// </summary>
		private void InitializeApplicationTrace()
		{
			// The trace context function is set before the listeners are created, so listeners
			// that ask for context during setup get this application's context.
			Trace.GetCurrentTraceContextFunction = GetCurrentApplicationTraceContext;

			bool enableApplicationInformationsForTextLog = false;
			bool enableRollingLog = false;
			// Without setup parameters, the log names stay relative and the size limit stays at
			// 10. With them, both files go into the services parameters folder.
			string fileNameService = "ErrLog.isa";
			string fileName = SerilogTraceListener.FileNameService;
			int maxLogFileSize = 10;

			if (SetupParameters.Default != null && SetupParameters.Default.Service != null)
			{
				string parametersFolder = SetupParameters.Default.Service.GetServicesParamsDirectoryAbsolutePath();
				fileNameService = Path.Combine(parametersFolder, "ErrLogService.isa");
				enableApplicationInformationsForTextLog = SetupParameters.Default.Service.EnableApplicationInformationsForTextLog.GetValueOrDefault();
				enableRollingLog = SetupParameters.Default.Service.EnableRollingLog.GetValueOrDefault();
				fileName = Path.Combine(parametersFolder, SerilogTraceListener.FileNameService);
				maxLogFileSize = SetupParameters.Default.Service.MaxLogFileSize.HasValue ? SetupParameters.Default.Service.MaxLogFileSize.Value : 10;
			}

			TraceListenersInitializeHelper.InitializePlainTextListerner(fileNameService, null, enableApplicationInformationsForTextLog, enableRollingLog, maxLogFileSize);
			TraceListenersInitializeHelper.InitializeSerilogtraceListerner(fileName);

			Trace.InitializeTraceLevel(new TraceLevelContext());
		}

		/// <summary>
		/// Retourne un booléen indiquant si l'application(ou services) necessite d'avoir des bases de données Sql liées soit via standard soit via document(en général les applications ont besoin de SqlInstance).
		/// Mettre à false pour des services qui ne sont pas en lien avec Sql (ex. Service FTPLanlavik).
		/// </summary>
		protected internal virtual bool HasAnyLinkedSqlInstance { get { return true; } }

		/// <summary>
		/// Retourne les informations sur le contexte applicatif en cours.
		/// </summary>
		/// <returns>
		/// Retourne les informations sur le contexte applicatif en cours.
		/// </returns>
		internal TraceContext GetCurrentApplicationTraceContext()
		{
			// The getter builds a new TraceContext on every call, so the extended properties added
			// here never carry over between trace calls.
			TraceContext traceContext = CommonApplicationInformationsForLog;
			// This calls the parameters object directly, so an override of the virtual
			// GetProjectInformationsForLog in a derived class is not used when the trace context
			// is built.
			ServiceApplicationParameters.GetProjectInformationsForLog(traceContext.ExtendedProperties);
			traceContext.SpecificApplicationInformationsForLog = ProjectInformationsForLog;
			return traceContext;
		}

		/// <summary>
		/// Informations client pour fichier de log
		/// </summary>
		public virtual string ExceptionLogInformation
		{
			get
			{
				return ServiceApplicationParameters.ExceptionLogInformation;
			}
		}

		/// <summary>
		/// Informations de log spécifiques de l'application 
		/// </summary>
		private string ProjectInformationsForLog
		{
			get
			{
				string projectInformationsForLog = String.Empty;
				try
				{
					if (!String.IsNullOrEmpty(ServiceApplicationParameters.ExceptionLogInformation))
						projectInformationsForLog = ServiceApplicationParameters.ExceptionLogInformation;
				}
				catch (Exception exception)
				{
					// The message is built with no placeholders; exception details are added only
					// at Debug trace level.
					projectInformationsForLog = String.Format(CultureInfo.CurrentCulture, "Erreur lors de la récupération des informations sur le contexte applicatif renseignées côté projet");
					// Dans tous les cas, si on n'a pas réussi à récupérer les infos du projet, envoi de l'erreur récupérée, sinon null
					if (Trace.CurrentTraceLevel == TraceLevel.Debug)
						projectInformationsForLog += String.Format(CultureInfo.CurrentCulture, " ({0}) :\r\n{1}", exception.Message, exception.StackTrace);
				}
				return projectInformationsForLog;
			}
		}

		/// <summary>
		/// Retourne les informations sur le contexte applicatif projet en cours.
		/// </summary>
		/// <param name="extendedInformations">
		/// Collection de données pour le log etendu.
		/// </param>
		protected virtual void GetProjectInformationsForLog(IDictionary<string, string> extendedInformations)
		{
			ServiceApplicationParameters.GetProjectInformationsForLog(extendedInformations);
		}

		/// <summary>
		/// Retourne les informations communes du contexte applicatif en cours.
		/// </summary>
		protected virtual TraceContext CommonApplicationInformationsForLog
		{
			get
			{
				var traceContext = new TraceContext();
				try
				{
					traceContext.OSVersion = OSHelper.OSVersion;
				}
				catch (Exception exception)
				{
					// Dans tous les cas, si on n'a pas réussi à récupérer le numéro de version, on renvoie le message d'erreur court
					traceContext.OSVersion = String.Format(CultureInfo.CurrentCulture, "Erreur lors de la récupération du numéro de version de l'OS");
					if (Trace.CurrentTraceLevel == TraceLevel.Debug)
						traceContext.OSVersion += String.Format(CultureInfo.CurrentCulture, " ({0}) :\r\n{1}", exception.Message, exception.StackTrace);
				}
				// SQL details are collected only when the application declares linked SQL
				// instances and EnableSQLInformation is on. The constructor turns that flag off,
				// so this block stays idle until other code turns it back on.
				if (HasAnyLinkedSqlInstance && TraceContext.EnableSQLInformation)
				{
					try
					{
						var sqlHelper = new SqlHelper();
						if (!String.IsNullOrEmpty(sqlHelper.DataSource))
						{
							traceContext.SqlDataSource = sqlHelper.DataSource;
							// A data source ending with a backslash skips the version and edition
							// queries, but the host details below are still requested.
							if (!sqlHelper.DataSource.EndsWith("\\", StringComparison.OrdinalIgnoreCase))
							{
								traceContext.SqlVersion = sqlHelper.SqlServerVersion.ToString();
								traceContext.SqlEdition = sqlHelper.DataBaseEdition;
							}
							SetSqlServerHostInformations(traceContext, sqlHelper);
						}
					}
					catch (Exception exception)
					{
						// Dans tous les cas, si on n'a pas réussi à récupérer le numéro de version, on renvoie le message d'erreur court
						traceContext.SqlVersion = String.Format(CultureInfo.CurrentCulture, "Erreur lors de la récupération du numéro de version du serveur SQL");
						if (Trace.CurrentTraceLevel == TraceLevel.Debug)
							traceContext.SqlVersion += String.Format(CultureInfo.CurrentCulture, " ({0}) :\r\n{1}", exception.Message, exception.StackTrace);
					}
				}

				// Récupère les informations de log Azure
				if (ServiceContextBase.Current != null)
				{
					// This getter also writes the static AppInsights listener settings, so
					// building a trace context changes process-wide telemetry state. With a
					// current context, only calls from a Lanlavik client copy their key, session
					// and level; other calls leave the previous values in place.
					if (ServiceContextBase.Current.IsCallFromLanlavikClient)
					{
						AppInsightsTraceListener.AppInsightsInstrumentationKey = ServiceContextBase.Current.AppInsightsInstrumentationKey;
						AppInsightsTraceListener.AppInsightsSessionId = ServiceContextBase.Current.AppInsightsSessionId;
						AppInsightsTraceListener.CurrentTraceLevel = (AppInsightsNotificationTraceLevel)ServiceContextBase.Current.AppInsigthsTraceLevel;
					}
				}
				else if (!string.IsNullOrEmpty(SetupParameters.Default.Service.AppInsightsInstrumentationKey))
				{
					AppInsightsTraceListener.AppInsightsInstrumentationKey = SetupParameters.Default.Service.AppInsightsInstrumentationKey;
					AppInsightsTraceListener.AppInsightsSessionId = ServiceContextBase.AppInsightsSessionIdGuid.ToString();
					AppInsightsTraceListener.CurrentTraceLevel = AppInsightsNotificationTraceLevel.Informational;
					AppInsightsTraceListener.IsAppInsightsTraceLogEnabled = true;
				}
				traceContext.IsAzure = SetupParameters.Default.Diagnostic.IsAzure.Value;
				return traceContext;
			}
		}

		/// <summary>
		/// Renseigne les champs des Informations applicatives de Sql (Host de l'instance de Sql)
		/// </summary>
		/// <param name="applicationInformationsForLog">
		/// Informations d'(diagnostic) d'application à afficher dans les logs.
		/// </param>
		/// <param name="sqlHelper">
		/// Accès helper à la base de données Sql.
		/// </param>
		private static void SetSqlServerHostInformations(TraceContext applicationInformationsForLog, SqlHelper sqlHelper)
		{
			var serverInstanceInformations = sqlHelper.GetServerInstanceInformations();
			string informationValue = "";
			// Missing keys leave the matching fields unset; key names are matched as written.
			if (serverInstanceInformations.TryGetValue("Platform", out informationValue))
			{
				applicationInformationsForLog.SqlServerHostPlatform = informationValue;
			}
			if (serverInstanceInformations.TryGetValue("WindowsVersion", out informationValue))
			{
				applicationInformationsForLog.SqlServerHostWindowsVersion = informationValue;
			}
			if (serverInstanceInformations.TryGetValue("windows_release", out informationValue))
			{
				applicationInformationsForLog.SqlServerHostWindowsRelease = informationValue;
			}
			if (serverInstanceInformations.TryGetValue("ProcessorCount", out informationValue))
			{
				applicationInformationsForLog.SqlServerHostProcessorCount = informationValue;
			}
			if (serverInstanceInformations.TryGetValue("PhysicalMemory", out informationValue))
			{
				applicationInformationsForLog.SqlServerHostPhysicalMemory = informationValue;
			}
		}

		/// <summary>
		/// Initialise les paramètres du services et créé une instance unique du helper
		/// </summary>
		protected virtual void InitializeServiceParameters()
		{
			var serviceParameters = StandardServiceParametersBase.CreateServiceParameters(Side.Server);
			// IsDebugMode is copied once here; later changes to the setup value do not reach these
			// service parameters.
			serviceParameters.IsDebugMode = IsDebugMode;
			serviceParameters.LibrariesWithoutContracts = LibrariesWithoutContracts;
			ServiceProvider.Initialize(serviceParameters);
		}

		/// <summary>
		/// Cette méthode est appelé durant le démarage de l'application.
		/// </summary>
		/// <param name="typeHost">Type de l'hébergeur.</param>
		internal void Start(TypeHost typeHost)
		{
			Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "ServiceApplicationBase.Start(TypeHost={0})", typeHost), TraceLevel.Debug);

			// The order matters: the connection rule is set before anything that can reach a
			// database, and service parameters are initialized before the default configuration is
			// loaded into ServiceProvider. The overridable Start runs last, so overrides see all
			// of this done.
			InitializeConnectionStringRule();

			#region Current Language

			// The lambda reads the current context on each call, not when it is registered.
			// Without a context it falls back to the calling thread's UI culture.
			Func<CultureInfo> getCurrentLanguageFunction = () => ServiceContextBase.Current != null ? ServiceContextBase.Current.Language : CultureInfo.CurrentUICulture;
			OperationContextFunc.GetCurrentLanguage = getCurrentLanguageFunction;

			#endregion

			#region GetValue of context

			// Without a service context, every key reads as an empty string.
			Func<string, string> getValueCurrentContextFunction = tmp => ServiceContextBase.Current != null ? ServiceContextBase.Current.GetValueProperties(tmp) : string.Empty;

			OperationContextFunc.GetValueCurrentContext = getValueCurrentContextFunction;

			#endregion

			// Initialisation des éventuelles classes utilisées avant le premier appel réel
			InitializerManager.Initialize();

			RegisterResourceAssemblies();
			InitializeServiceParameters();

			// S'il existe, initialiser les paramètres du ServiceHost par défaut
			if (!String.IsNullOrEmpty(SetupParameters.Default.Service.DefaultConsumeConfigurationName))
			{
				ServiceProvider.CreateSingletonInstance(new ClientContextBase());
				ServiceProvider.Instance.LoadDefaultConfig();
			}

			Start();
		}

		/// <summary>
		/// Initialise les paramètres généraux de l'application.
		/// </summary>
		protected virtual void InitializeConnectionStringRule()
		{
		}

		/// <summary>
		/// Cette méthode est appelée durant le démarage de l appplication.
		/// </summary>
		protected virtual void Start()
		{
			Trace.WriteLine("ServiceApplicationBase.Start()", TraceLevel.Debug);
		}

		/// <summary>
		/// Cette méthode est appelé durant le démarage de l'Host.
		/// </summary>
		/// <param name="typeHost">Type de l'Hébergeur.</param>
		internal virtual void Stop(TypeHost typeHost)
		{
			if (IsDebugMode)
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "ServiceApplicationBase.Stop(TypeHost={0})", typeHost), TraceLevel.Error);

			// Hosts under IIS are never unregistered from the application directory here.
			if (typeHost != TypeHost.ServicesHostIIS)
				UnregisterHost();
		}

		/// <summary>
		/// Crée une Host de Service
		/// </summary>
		internal void InternalLoadConfigurations(IList<ServiceParameter> services)
		{
			Trace.WriteLine("ServiceApplicationBase.InternalLoadConfigurations()", TraceLevel.Debug);
			List<ServiceEndPoint> endPointServices = new List<ServiceEndPoint>();
			// Every endpoint is passed to TryLoadConfigurations. Classification into external
			// lists happens only when the application directory is reachable, and that check runs
			// for each endpoint.
			foreach (ServiceParameter itemService in services)
			{
				foreach (ServiceEndPoint endPoint in itemService.ServiceEndPointCollection.Values)
				{
					endPointServices.Add(endPoint);
					if (ApplicationDirectoryAccessor.Instance.CanCommunicateWithApplicationDirectory())
					{
						string nameContract = StandardContractsAndServicesHelper.GetContractNameFromWCFContract(endPoint.Contract);

						// An exact match on IExternalServiceManagerV1 goes only to the manager
						// list; the else keeps it out of the generic external list, even though
						// its name also fits the pattern below.
						if (string.Equals(nameContract, typeof(IExternalServiceManagerV1).FullName, StringComparison.Ordinal))
							ExternalServiceEndpointsCollections.Instance.AddServiceManagerEndpoint(endPoint);
						else if (Regex.IsMatch(nameContract, "[.]I.+V\\d+$", RegexOptions.IgnoreCase))
						{
							ExternalServiceEndpointsCollections.Instance.AddServiceEndpoint(endPoint);
							if (IsDebugMode)
								Trace.WriteLine("Contrat Externe trouvé :" + nameContract, TraceLevel.Debug);
						}
					}
				}
			}
			// A failure inside LoadConfigurations is logged and swallowed, so registration below
			// still runs.
			TryLoadConfigurations(endPointServices);
			// On lance les endpoints pour le référencement du Mode de Gestion et les autres urls du services par le biais du ServiceEntry.

			LaunchRegisterMethod(ExternalServiceEndpointsCollections.Instance.ExternalServiceManagerEndPoints);
		}

		/// <summary>
		/// Lance les différentes méthodes de référencement
		/// </summary>
		/// <param name="endPointsServiceManager">Points de terminaison des services</param>
		internal virtual void LaunchRegisterMethod(IEnumerable<ServiceEndPoint> endPointsServiceManager)
		{
			ParameterizedThreadStart method = null;
			object informations = null;
			// A null collection means no registration; an empty but non-null one still registers
			// the host, with no access points.
			if (endPointsServiceManager != null)
			{
				if (ApplicationDirectoryAccessor.Instance.CanCommunicateWithApplicationDirectory())
				{
					method = RegisterApplicationHost;
					// The registration data is built on the calling thread before the thread
					// starts, so the thread works on a snapshot of the manager endpoints.
					informations = CreateServiceHostApplicationInfosV1FromThis();
				}
			}
			if (method != null)
			{
				var threadRegister = new Thread(method);
				// A background thread does not block startup and does not keep the process alive
				// during the retry sleeps.
				threadRegister.IsBackground = true;
				threadRegister.Start(informations);
			}
		}

		/// <summary>
		/// Récupère la ServiceHostApplicationInfosV1
		/// </summary>
		/// <returns>
		/// ServiceHostApplicationInfosV1
		/// </returns>
		protected static ServiceHostApplicationInfosV1 CreateServiceHostApplicationInfosV1FromThis()
		{
			var refhostInfos = new ServiceHostApplicationInfosV1
			{
				ApplicationName = ConfigurationDeployment.ApplicationInformations.ApplicationName,
				ApplicationVersion = ConfigurationDeployment.ApplicationInformations.Version
			};
			foreach (ServiceEndPoint endPoint in ExternalServiceEndpointsCollections.Instance.ExternalServiceManagerEndPoints)
			{
				var access = new AccessPointV1
				{
					Address = endPoint.GetPublicAddressForExternalClients(),
					ConfigType = ConfigHelper.ConvertAddressToConfigType(endPoint.Address)
				};
				refhostInfos.PointsOfAccess.Add(access);
			}
			return refhostInfos;
		}


		/// <summary>
		/// Enregistre un hôte d'applications. Désactivation du mode Debug de la couche SQL pour ne pas avoir
		/// d'informations sur l'application referenceuse de l'ApplicationDirectory (Impossible de faire le lien
		/// avec l'environnement de PM)
		/// </summary>
		/// <param name="infos">
		/// Informations de l'host d'applications.
		/// </param>
		private static void RegisterApplicationHost(object infos)
		{
			bool traceContextEnableSQLInformation = TraceContext.EnableSQLInformation;
			// EnableSQLInformation is static, so this turns off SQL details in trace contexts for
			// every thread of the process while registration runs. The finally block restores the
			// value read just above, even if parsing or the calls throw.
			TraceContext.EnableSQLInformation = false;
			try
			{
				Trace.WriteLine("Référencement de cet hébergeur auprès de son ApplicationDirectory.", TraceLevel.Debug);

				// An unknown configuration type name makes Enum.Parse throw; the outer catch logs
				// it and nothing is registered. The parse ignores case.
				var mode = (ConfigurationType)Enum.Parse(typeof(ConfigurationType), ApplicationDirectoryAccessor.Instance.ApplicationDirectoryConfigurationType, true);

				using (var serviceProvider = new ServiceProvider(ApplicationDirectoryAccessor.Instance.ApplicationDirectoryConfigurationName, mode, new ClientContextBase()))
				{
					var localAppDirectory = serviceProvider.GetService<IApplicationDirectoryServiceV1>();
					ProxyBase<IApplicationDirectoryServiceV1> proxy = localAppDirectory as ProxyBase<IApplicationDirectoryServiceV1>;
					if (proxy != null)
						proxy.IsLogOnExceptionDisabled = true;

					// En MWC, la localisation du ServiceManager se fait depuis un StaticEntry, il est donc bien disponible.
					// Mais on conserve 30 tentatives si le serviceManager n'est pas le local.
					int nbreEssai = mode == ConfigurationType.StandardMwc ? 30 : 1;
					for (int essai = 1; essai <= nbreEssai; essai++)
					{
						// Proxy logging stays off on all attempts but the last, so a run of 30
						// attempts gives at most one proxy-level exception log instead of 30. When
						// the service is not a ProxyBase, this flag is never touched.
						if (essai == nbreEssai && proxy != null)
							proxy.IsLogOnExceptionDisabled = false;
						try
						{
							var businessResult = localAppDirectory.RegisterServiceHostApplication((ServiceHostApplicationInfosV1)infos);
							if (!businessResult.IsSuccess)
								Trace.Write(String.Format(CultureInfo.InvariantCulture, "RegisterApplicationHost error : Le référencement à échoué : Le service 'IApplicationDirectoryServiceV1.RegisterServiceHostApplication' a retourné un BusinessResult en erreur : '{0}' - '{1}'", businessResult.ErrorMessage, businessResult.ErrorId), TraceLevel.Error);
							break;
						}
						catch (Exception exception)
						{
							if (essai == nbreEssai)
								Trace.Write(exception, String.Format(CultureInfo.InvariantCulture, "RegisterApplicationHost error : Le référencement à échoué après {0} tentative(s). Vérifiez que le service de référencement est installé et démarré. Vérifiez que votre service se référence auprès de la bonne adresse.", nbreEssai), TraceLevel.Error);

							// The pause follows every failed attempt, the last one included, so
							// with 30 attempts the background thread can sleep for up to 30 × 10 s
							// = 300 s, plus call time. A business failure reached through
							// IsSuccess breaks out at once and is never retried; only exceptions
							// are retried.
							Thread.Sleep(10000); // 10 Secondes
						}
					}
				}
			}
			catch (Exception exception)
			{
				Trace.Write(exception, "RegisterApplicationHost error : Le référencement auprès de l'ApplicationDirectory n'a pas pu être effectué.", TraceLevel.Error);
			}
			finally
			{
				TraceContext.EnableSQLInformation = traceContextEnableSQLInformation;
			}
		}

		/// <summary>
		/// Désenregistre un host d'application.
		/// </summary>
		protected virtual void UnregisterHost()
		{
			// Si REF on déréférence le sever du ServiceManager
			if (ApplicationDirectoryAccessor.Instance.CanCommunicateWithApplicationDirectory())
			{
				Trace.WriteLine("Déréférencement de cet hébergeur auprès de son ApplicationDirectory.", TraceLevel.Debug);
				try
				{
					// This call runs synchronously during Stop. Failures are logged and never
					// rethrown, so shutdown goes on.
					var businessResult = ApplicationDirectoryAccessor.Instance.LocalApplicationDirectoryService.UnregisterServiceHostApplication(CreateServiceHostApplicationInfosV1FromThis());
					if (!businessResult.IsSuccess)
					{
						Trace.Write("UnregisterApplicationHost error :", TraceLevel.Error);
						Trace.Write(businessResult.ErrorMessage + " (" + businessResult.ErrorId.ToString(CultureInfo.InvariantCulture) + ")", TraceLevel.Error);
					}
				}
				catch (Exception exception)
				{
					Trace.WriteLine("UnregisterApplicationHost error :", TraceLevel.Error);
					Trace.Write(exception, TraceLevel.Error);
				}
			}
		}

		/// <summary>
		/// Try Load Configuration
		/// </summary>
		/// <param name="endPointServices">
		/// collection des endpoint disponibles.
		/// </param>
		private void TryLoadConfigurations(IEnumerable<ServiceEndPoint> endPointServices)
		{
			try
			{
				LoadConfigurations(endPointServices);
			}
			catch (Exception exception)
			{
				string message = "Erreur sur l'appel à ServiceApplicationBase.LoadConfigurations. Vérifiez la surcharge de cette méthode.";
				Trace.Write(exception, message, TraceLevel.Error);
			}
		}
		#region On lance les tentatives de mises à jour des configurations

		/// <summary>
		/// Permet de spécifier les points d'accès WCF à mettre à jour en effectuant ici les appels aux Updaters de config
		/// </summary>
		/// <param name="endPointServices">
		/// Point de terminaison pour les services.
		/// </param>
		protected virtual void LoadConfigurations(IEnumerable<ServiceEndPoint> endPointServices)
		{
		}

		#endregion

		/// <summary>
		/// Obtient la liste des bibliothèques qui ne possèdent pas d'attribut contrat WCF sur les interfaces utilisées côté client.
		/// </summary>
		protected virtual Collection<string> LibrariesWithoutContracts { get { return null; } }

		/// <summary>
		/// Enregistre les contraintes sur les ressources (librairies contenant les ressources et préfixes sur les clés des messages).
		/// </summary>
		private static void RegisterResourceAssemblies()
		{
			string sourceFolder = PathUtils.GetCurrentAssemblyPath();

			string[] sequencesLocalized = Directory.GetFiles(sourceFolder, "*.Res.Localized.dll");
			string[] sequencesUnlocalized = Directory.GetFiles(sourceFolder, "*.Res.Unlocalized.dll");
			var seenResources = new List<string>();
			// Unlocalized files are added before localized ones, so they are registered first.
			seenResources.AddRange(sequencesUnlocalized);
			seenResources.AddRange(sequencesLocalized);

			foreach (string path in seenResources)
			{
				// "ZALNETRO." and "IP." files are skipped here; the ZALNETRO resource assemblies
				// are registered in the constructor under their own keys.
				if (!Path.GetFileName(path).StartsWith("ZALNETRO.", StringComparison.OrdinalIgnoreCase)
					 && !Path.GetFileName(path).StartsWith("IP.", StringComparison.OrdinalIgnoreCase))
					ApplicationResources.Instance.RegisterAssembly(path, Path.GetFileName(path).Replace(".dll", string.Empty));
			}
		}

		/// <summary>
		/// Indique s'il faut activer les informations de debug pour le service en cours.
		/// </summary>
		/// <value>
		/// <see langword="true"/> si le service en cours est en debug, sinon <see langword="false"/>
		/// </value>
		public bool IsDebugMode => IsDebugModeActivate();

		/// <summary>
		/// Liste de connectionStrings à prendre en compte pour le vidage du cache SQL
		/// </summary>
		/// <returns>
		/// Liste de connectionStrings à prendre en compte pour le vidage du cache SQL
		/// </returns>
		internal virtual List<string> GetCacheConnectionStrings()
		{
			// A new list is returned on each call, so callers may change it freely.
			return new List<string>();
		}

		#region Compatibilité Serveur / Service pour appeler le serveur

		/// <summary>
		/// Méthode permettant de vérifier s'il est permis d'appeler le service métier.
		/// </summary>
		/// <param name="externalContext">Contexte externe</param>
		/// <returns>
		/// Vrai si l'appel est permis
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool CheckContext(Progiciel.ServiceModel.ExternalContextV1 externalContext)
		{
			// By default every external context may call the service.
			return true;
		}

		/// <summary>
		/// Méthode permettant de vérifier si le service SQL est compatible avec le "maximum-version" du "minimum-version" côté client.
		/// </summary>
		/// <param name="versionBase">Version de la base du client</param>
		/// <returns>
		/// Vrai si la base est compatible
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsBaseCompatible(string versionBase)
		{
			// The Version constructor throws on null or malformed text and needs at least two
			// parts: "5" throws, while "5.1" parses.
			Version version1 = new Version(versionBase);
			Version version2 = new Version(ConfigurationDeployment.ApplicationInformations.VersionBaseMax);
			// Compatibility here means equality with VersionBaseMax, not falling within a range.
			return version1.IsEquals(version2);
		}

		/// <summary>
		/// Méthode permettant de vérifier si le service SQL est compatible avec une tache provenant du client. Par défaut, elle appelle IsBaseCompatible : cela peut être surchargé.
		/// </summary>
		/// <param name="versionBase">Version de la base du client</param>
		/// <returns>
		/// Vrai si la base est compatible
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsBaseTaskCompatible(string versionBase)
		{
			return IsBaseCompatible(versionBase);
		}

		/// <summary>
		/// Liste des modules (appplications) compatibles avec la version de base en cours.
		/// </summary>
		public virtual List<ApplicationDescription> ApplicationDataBaseCompatibilities
		{
			get
			{
				return new List<ApplicationDescription>();
			}
		}

		#endregion

		#region Context

		private readonly ObjectContext _context = null;

		/// <summary>
		/// Contexte utilisable pour l'accès aux éléments du conteneur d'inversion de contôle (ContainerObjectProvider).
		/// </summary>
		public ObjectContext Context
		{
			get
			{
				return _context;
			}
		}

		/// <summary>
		/// Retourne l'instance de l'objet désigné par la description spécifiée (utilisé pour implémenter l'interface IObjectProvider).
		/// </summary>
		/// <typeparam name="TDescriptableObject">Type de l'objet décrit.</typeparam>
		/// <param name="description">Description de l'objet dont ont souhaite récupérer l'instance.</param>
		/// <returns>
		/// Retourne l'instance de l'objet désigné par la description.
		/// </returns>
		public TDescriptableObject InstanceFor<TDescriptableObject>(IObjectDescription<TDescriptableObject> description) where TDescriptableObject : class
		{
			return _context.InstanceFor(description);
		}

		/// <summary>
		/// Enregistre une associtation entre la description de l'objet servant de référence et la description de l'objet devant supporter la liaison.
		/// </summary>
		/// <param name="refDescription">Description de l'objet servant de référence dans la liaison.</param>
		/// <param name="bindedDescription">Description de l'objet devant supporter la liaison.</param>
		public void TranslateFor(IObjectDescription refDescription, IObjectDescription bindedDescription)
		{
			_context.TranslateFor(refDescription, bindedDescription);
		}

		#endregion
	}

	static class ServiceApplicationDependencyInjector
	{
		/// <summary>
		/// Type de l'objet d'entrée de la gestion du cycle de vie de l'application.
		/// </summary>
		static Type _serviceProviderManagementEventsType;

		/// <summary>
		/// Initialise le type de l'objet d'entrée de la gestion du cycle de vie de l'application.
		/// </summary>
		/// <typeparam name="T">
		/// Type de l'objet d'entrée de la gestion du cycle de vie de l'application.
		/// </typeparam>
		internal static void RegisterServiceProviderManagementEventsType<T>() where T : IServiceProviderManagementEvents
		{
			_serviceProviderManagementEventsType = typeof(T);
		}

		/// <summary>
		/// Instancie le gestionnaire des événements du <see cref="ServiceProvider"/>.
		/// </summary>
		/// <returns>
		/// Gestionnaire des événements du <see cref="ServiceProvider"/>.
		/// </returns>
		internal static IServiceProviderManagementEvents GetServiceProviderManagementEvents(string applicationDirectoryEndPointAddress)
		{

			if (_serviceProviderManagementEventsType != null)
				return (IServiceProviderManagementEvents)Activator.CreateInstance(_serviceProviderManagementEventsType, new object[] { applicationDirectoryEndPointAddress });
			else
				return null;
		}
	}

	/// <summary>
	/// Classe service de base.
	/// </summary>
	public class ServiceBase
	{
		/// <summary>
		/// Indique s'il faut activer les informations de debug pour le service en cours.
		/// </summary>
		/// <value>
		/// <see langword="true"/> si le service en cours est en debug, sinon <see langword="false"/>
		/// </value>
		public bool IsDebugMode => ServiceApplicationBase.IsDebugModeActivate();
    }

	/// <summary>
	/// Informations des paramètres de la configuration du service.
	/// </summary>
	public class ServiceApplicationParametersBase : IServiceApplicationParametersBase
	{
		#region Log Projet

		/// <summary>
		/// Informations client pour fichier de log
		/// </summary>
		public virtual string ExceptionLogInformation
		{
			get
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Renvoie les informations projet pour le log etendu
		/// </summary>
		/// <param name="extendedInformations"> Informations etendues pour le log.
		/// </param>
		public virtual void GetProjectInformationsForLog(IDictionary<string, string> extendedInformations)
		{
		}

		#endregion
	}
}
