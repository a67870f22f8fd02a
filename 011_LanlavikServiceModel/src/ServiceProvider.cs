using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Description;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Security;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using Trace = Lanlavik.Diagnostics.Trace;
using TraceLevel = Lanlavik.Diagnostics.TraceLevel;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    /// Permet de charger un service à partir de sa configuration, et ainsi déporter dans une configuration
    /// la localisation des services utilisés
    /// Une application peut utiliser plusieurs ServiceProvider. On peut distinguer:
    /// 1) Le ServiceProvider global
    ///    unique pour une application qui peut éventuellement changer de configuration de services  
    ///    au cours de son exécution
    /// 2) Un ServiceProvider dédié et exclusif, souvent un champ instancié dans une classe
    /// </summary>
    public class ServiceProvider : IDisposable, IServiceProvider, IServiceProviderForMWC
    {
        private const string ContractsPath = "ContractsPath";

        private static int _globalRetryCount = 3;
        private const int _defaultRetryCount = 3;

        private static int _globalCallCounter;

        /// <summary>
        /// Permet d'obtenir le nombre d'appels ws global de l'application. Un appel ws peut être effectué via plusieurs serviceprovider.
        /// Globalement, le compteur se remet automatiquement à zéro si il dépasse Int.Max (2 147 483 647).
        /// </summary>
        public static int GlobalCallCounter
        {
            get { return _globalCallCounter; }
        }

        /// <summary>
        /// Obtient ou définit le nombre d'essai de reconnexion des appels ws en cas d'erreur dans des cas exceptionnels
        /// Un redemarrage du service ws peut prendre : IIS : 5s, WindowsService : 21s, IISExpress : 1s.
        /// Le nombre d'essai doit être compris entre 0 et 12 soit une attente approximative maximale de 3 minutes.
        /// Le nombre d'essai peut être modifié sur le ServiceProvider courant.
        /// Par défaut : 3 essais = 32s avec IIS, ...
        /// </summary>
        public static int GlobalMaxRetryCount
        {
            get
            {
                return _globalRetryCount;
            }
            set
            {
                if (value > 12
                    || value < 0)
                {
                    string msg = $"Le nombre d'essai en cas d'erreur pour les appels services doit être compris entre 0 et 12, la valeur qui a tenté d'etre mise en place est {value}, Fallback sur {_defaultRetryCount}.";
                    Trace.WriteLine(msg, TraceLevel.Error);
                    _globalRetryCount = _defaultRetryCount;
                }
                else
                {
                    _globalRetryCount = value;
                }
            }
        }

        internal static bool IsInitialized { get; private set; }

        /// <summary>
        /// Vrai pour activer le limiteur de débit
        /// </summary>
        internal static bool EnableLimiter { get; set; }

        /// <summary>
        /// Limiteur de bande passante lors du telechargement de fichier en MegaByte par seconde
        /// </summary>
        internal static double DownloadLimiter { get; set; }

        /// <summary>
        /// Limiteur de bande passante lors de l'upload de fichier en MegaByte par seconde
        /// </summary>
        internal static double UploadLimiter { get; set; }

        private readonly ConfigurationType _defaultConfigurationType;
        private CallDescription _pendingCallDescription;
        private ConfigurationType _currentConfigurationType;
        private int _callCounter;
        private readonly int _idCurrentThreadOwner = -1;
        private readonly bool _useEndPointCache = true;
        private int _numCall;

        /// <summary>
        /// Type de déploiement de la configuration par défaut
        /// </summary>
        public static ConfigurationType DefaultClientConfigurationType { get; private set; }

        /// <summary>
        /// Nom de la configuration par défaut
        /// </summary>
        public static string DefaultClientConfigurationName
        {
            get => _defaultClientConfigurationName;
            private set => _defaultClientConfigurationName = value;
        }

        private static readonly object _padlock = new object();

        // ServiceProvider singleton principal (ie instancié dans le thread principal)
        private static ServiceProvider _singletonServiceProviderPrincipal = null;

        // ServiceProvider singleton propre au thread courant (ie instancié dans ce thread)
        [ThreadStatic]
        private static ServiceProvider _singletonServiceProvider = null;

        private static string _defaultClientConfigurationName = string.Empty;
        private readonly string _defaultClientConfiguration = string.Empty;

        /// <summary>
        /// Permet d'obtenir l'instance de ServiceProvider propre au thread courant,
        /// créée si besoin à partir du ServiceProvider principal
        /// </summary>
        public static ServiceProvider Instance
        {
            get
            {
                if (_singletonServiceProvider == null)
                {
                    if (ServiceProviderHelperBase.TestServiceProvider == null)
                    {
                        if (_singletonServiceProviderPrincipal == null)
                        {
                            throw new InitializeServiceProviderException("You must first call the method ServiceProvider.CreateSingletonInstance");
                        }
                        _singletonServiceProvider = new ServiceProvider(_singletonServiceProviderPrincipal.ClientContext);
                        _singletonServiceProvider.ShareEventsOfPrincipal();
                    }
                    else
                    {
                        _singletonServiceProvider = new ServiceProvider(new ClientContextBase());
                    }
                }

                return _singletonServiceProvider;
            }
        }

        internal static IServiceProvider ProvideInstance()
        {
            return Instance;
        }

        public ServiceProvider(ClientContextBase clientContext)
            : this(DefaultClientConfigurationName, DefaultClientConfigurationType, clientContext)
        {
        }

        public ServiceProvider(string currentClientConfiguration, ConfigurationType currentConfigurationType, ClientContextBase clientContext)
            : this(currentClientConfiguration, currentConfigurationType, clientContext, true)
        {
        }

        internal bool _existCallingEvents;
        private List<IServiceProviderCallEvents> _listCallingEvents;
        private ReaderWriterLockSlim _listCallingEventsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        private List<IServiceProviderManagementEvents> _listManagementEvents;
        private ReaderWriterLockSlim _listManagementEventsLock = new ReaderWriterLockSlim();
        private bool _sharesPrincipalLocks;

        internal Collection<IAuthenticationInfoProvider> AuthenticationInfosProviders { get; set; } = new Collection<IAuthenticationInfoProvider>();

        private string _currentClientConfiguration = string.Empty;
        private ClientConfiguration _clientConfiguration;

        /// <summary>
        /// Gestionnaire contextuel courant
        /// </summary>
        internal ClientContextBase _clientContext;

        private int _latencyTime;

        /// <summary>
        /// Définit un temps d'attente à chaque appel de service pour simuler la latence
        /// </summary>
        public int LatencyTime
        {
            get { return _latencyTime; }
            internal set { _latencyTime = value; }
        }

        // Stockage obsolète des tailles client - sers pour le destructeur d'ArgsService
        internal long _sizeRequest;

        // Stockage obsolète des tailles client - sers pour le destructeur d'ArgsService
        internal long _sizeResponse;

        /// <summary>
        /// Permet d'obtenir la taille des messages de requête pour la dernière transaction
        /// Cette taille est disponible uniquement quand on a enregistré le ServiceProvider comme un ICallingEvents
        /// </summary>
        /// <example>
        ///   ServiceProvider sp = new ServiceProvider();
        ///   ServiceClient sc = sp.GetService< ServiceClient>();
        ///   sc.GetData("Anything");
        ///   System.Console.WriteLine(sp.SizeRequest);
        /// </example>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long SizeRequest => _sizeRequest;

        /// <summary>
        /// Permet d'obtenir la taille des messages de réponse pour la dernière transaction
        /// Cette taille est disponible uniquement quand on a enregistré le ServiceProvider comme un ICallingEvents
        /// </summary>
        /// <example>
        ///   ServiceProvider sp = new ServiceProvider();
        ///   ServiceClient sc = sp.GetService< ServiceClient>();
        ///   sc.GetData("Anything");
        ///   System.Console.WriteLine(sp.SizeResponse);
        /// </example>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long SizeResponse => _sizeResponse;

        /// <summary>
        /// Permet d'obtenir le nombre d'appels avec ce service provider.
        /// </summary>
        public int CallCounter => _callCounter;

        private int _maxRetryCount = GlobalMaxRetryCount;
        private bool _hasRetryCountBeenSet;

        /// <summary>
        /// Obtient ou définit le nombre d'essai maximal de rappel pour un appel de ws
        /// </summary>
        public int MaxRetryCount
        {
            get
            {
                return _hasRetryCountBeenSet ? _maxRetryCount : GlobalMaxRetryCount;
            }
            set
            {
                if (value > 12
                     || value < 0)
                {
                    string msg = $"Le nombre d'essai en cas d'erreur pour les appels services doit être compris entre 0 et 12, la valeur qui tenté d'etre mise en place est {value}, Fallback sur {GlobalMaxRetryCount}.";

                    Trace.WriteLine(msg, TraceLevel.Error);
                    _maxRetryCount = GlobalMaxRetryCount;
                }
                else
                {
                    _maxRetryCount = value;
                }
                _hasRetryCountBeenSet = true;
            }
        }

        /// <summary>
        /// Permet d'enregistrer un fournisseur d'authentification
        /// Pour les ws qui ont un comportement d'authentification, c'est le IAutheticationInfoProvider qui est utilisé
        /// Quand l'utilisateur doit se reauthentifier, le InvalidLoginException est jeté et le UserAuthenticationException contient le LoginToken
        /// </summary>
        /// <param name="authenticationProvider"></param>
        public void RegisterAuthenticationProvider(IAuthenticationInfoProvider authenticationProvider)
        {
            AuthenticationInfosProviders.Add(authenticationProvider);
        }

        internal IEnumerable<T> GetServiceProviderManagementEvents<T>() where T : IServiceProviderManagementEvents
        {
            if (_listManagementEvents == null)
            {
                return new List<T>();
            }
            return _listManagementEvents.OfType<T>();
        }

        /// <summary>
        /// Initialise _singletonServiceProvider du thread appelant qui est un nouveau ServiceProvider instancié selon la configuration du serviceProvider principal et le clientContext passé en paramètre.
        /// </summary>
        /// <param name="clientContext"></param>
        internal static void CreateServiceProviderForCurrentThread(ClientContextBase clientContext)
        {
            _singletonServiceProvider = new ServiceProvider(_singletonServiceProviderPrincipal.CurrentClientConfiguration, _singletonServiceProviderPrincipal.CurrentConfigurationType, clientContext);
            _singletonServiceProvider.ShareEventsOfPrincipal();
        }

        /// <summary>
        /// A thread's provider shares the event lists and authentication providers of the principal
        /// provider, and so also the locks that guard those lists.
        /// </summary>
        private void ShareEventsOfPrincipal()
        {
            _sharesPrincipalLocks = true;
            _listManagementEventsLock = _singletonServiceProviderPrincipal._listManagementEventsLock;
            _listManagementEvents = _singletonServiceProviderPrincipal._listManagementEvents;
            _listCallingEventsLock = _singletonServiceProviderPrincipal._listCallingEventsLock;
            _listCallingEvents = _singletonServiceProviderPrincipal._listCallingEvents;
            AuthenticationInfosProviders = _singletonServiceProviderPrincipal.AuthenticationInfosProviders;
        }

        /// <summary>
        /// Initialiser le ServiceProvider( à appeler dans App.xaml.cs après initialisation du Runtime)
        /// </summary>
        /// <param name="serviceParameters">Parametres des services</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Initialize(StandardServiceParametersBase serviceParameters)
        {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "ServiceProvider.Initialize()"));

            if (serviceParameters == null)
            {
                throw new ArgumentNullException("serviceParameters");
            }

            if (IsInitialized)
            {
                throw new InitializeServiceProviderException("ServiceProvider.Initialize has already been initialized.");
            }
            IsInitialized = true;

            StandardServiceParametersBase.StandardParameters = serviceParameters;

            if (serviceParameters.Side == Side.Client)
            {
                DefaultClientConfigurationName = ParamsServicesHelper.GetClientKey("ClientConfigurationDefault");
                DefaultClientConfigurationType = (ConfigurationType)Enum.Parse(typeof(ConfigurationType), ParamsServicesHelper.GetClientKey("ConfigurationTypeDefault"), true);

                if (CommandLineParametersBase.Default != null
                    && CommandLineParametersBase.Default.OverrideClient != null)
                {
                    if (!string.IsNullOrEmpty(CommandLineParametersBase.Default.OverrideClient.ClientConfigurationDefault))
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Surcharge de la clé de configuration 'ClientConfigurationDefault' depuis la ligne de commande : '{0}' devient '{1}'.", DefaultClientConfigurationName, CommandLineParametersBase.Default.OverrideClient.ClientConfigurationDefault));
                        DefaultClientConfigurationName = CommandLineParametersBase.Default.OverrideClient.ClientConfigurationDefault;
                    }
                    if (!string.IsNullOrEmpty(CommandLineParametersBase.Default.OverrideClient.ConfigurationTypeDefault))
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Surcharge de la clé de configuration 'ConfigurationTypeDefault' depuis la ligne de commande : '{0}' devient '{1}'.", DefaultClientConfigurationType, CommandLineParametersBase.Default.OverrideClient.ConfigurationTypeDefault));
                        DefaultClientConfigurationType = (ConfigurationType)Enum.Parse(typeof(ConfigurationType), CommandLineParametersBase.Default.OverrideClient.ConfigurationTypeDefault);
                    }
                }
                //<add key="SpeedLimiter" value="-1/25" /> permet de definir le limiteur de vitesse, premiere valeur represente le download, deuxieme l'upload
                string limiterOption = ConfigurationManager.AppSettings.Get("SpeedLimiter");
                if (!string.IsNullOrEmpty(limiterOption))
                {
                    EnableLimiter = true;
                    limiterOption = ConfigurationManager.AppSettings.Get("SpeedLimiter");
                    DownloadLimiter = int.Parse(limiterOption.Split('/').GetValue(0).ToString(), CultureInfo.InvariantCulture);
                    UploadLimiter = int.Parse(limiterOption.Split('/').GetValue(1).ToString(), CultureInfo.InvariantCulture);
                }
            }
            else if (!string.IsNullOrEmpty(SetupParameters.Default.Service.DefaultConsumeConfigurationName))
            {
                DefaultClientConfigurationName = ParamsServicesHelper.GetServerKey("DefaultConsumeConfigurationName");
                DefaultClientConfigurationType = (ConfigurationType)Enum.Parse(typeof(ConfigurationType), ParamsServicesHelper.GetServerKey("DefaultConsumeConfigurationType"), true);
            }

            bool isUseTestCertificateOk = false;
            EnvironmentVariableHelper.TryGetBoolean("IP_ServiceModel_UseTestCertificate", ref isUseTestCertificateOk);
            if (isUseTestCertificateOk)
            {
                // A test certificate is accepted though its root is not trusted; its host name, dates and
                // signatures are still checked.
                ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
                    || (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors && chain.ChainStatus.All(status => status.Status == X509ChainStatusFlags.UntrustedRoot));
            }

            ClientConfiguration.Initialize(serviceParameters);
        }

        internal static void AddLanlavikNetLibrariesWithoutContracts(Collection<string> fileMasks)
        {
            // Modifier ici la liste des dlls Lanlavik.Net, du Framework
            fileMasks.Add("Application.EnvDev.dll");
            fileMasks.Add("IW.dll");
            fileMasks.Add("IW.Base.dll");

            // NE PAS SUPPRESSIONNER DLL IP ... risque d'avoir une erreur "Version n'existe pas" via le comparing des fileMasks
            fileMasks.Add("IP.dll");

            fileMasks.Add("IW.Data.dll");

            // NE PAS SUPPRESSIONNER DLL IP ... risque d'avoir une erreur "Version n'existe pas" via le comparing des fileMasks
            fileMasks.Add("IP.Data.dll");

            fileMasks.Add("IW.Windows*.dll");

            // NE PAS SUPPRESSIONNER DLL IP ... risque d'avoir une erreur "Version n'existe pas" via le comparing des fileMasks
            fileMasks.Add("IP.Windows*.dll");

            fileMasks.Add("IP.Client.dll");
            fileMasks.Add("IW.Client.dll");
            fileMasks.Add("IP.ServiceModel.dll");
            fileMasks.Add("IW.Services.dll");

            // NE PAS SUPPRESSIONNER DLL IP ... risque d'avoir une erreur "Version n'existe pas" via le comparing des fileMasks
            fileMasks.Add("IP.Services.dll");
            fileMasks.Add("IP.Replication.dll");

            fileMasks.Add("IW.Windows.Themes.dll");
            // NE PAS SUPPRESSIONNER DLL IP ... risque d'avoir une erreur "Version n'existe pas" via le comparing des fileMasks
            fileMasks.Add("IP.Windows.Themes.dll");

            fileMasks.Add("IW.Runtime.InteropServices.dll");
            fileMasks.Add("IW.Runtime.InteropServices.XmlSerializers.dll");
            fileMasks.Add("IW.SystemWindowsBase.dll");
            fileMasks.Add("IW.WPFToolkit.dll");
            fileMasks.Add("ScriptSQL.dll");

            fileMasks.Add("*.Res.*.dll");
            fileMasks.Add("*.QualityTools.*.dll");
            fileMasks.Add("*.Themes.*.dll");
            fileMasks.Add("iwuti*.dll");
            fileMasks.Add("GdPicture.*.dll");

            fileMasks.Add("IW.GOLDEngine.dll");
            fileMasks.Add("IW.AvalonEdit.dll");
            fileMasks.Add("IW.Mail.dll");
            fileMasks.Add("IW.WPFVisifire.Charts.dll");
            fileMasks.Add("IW.WPFVisifire.Gauges.dll");

            fileMasks.Add("Microsoft.*.dll");
            fileMasks.Add("Telerik.*.dll");
            fileMasks.Add("Syncfusion.*.dll");
            fileMasks.Add("System.*.dll");
            fileMasks.Add("office.dll");
            fileMasks.Add("NativeReport.DLL");
            fileMasks.Add("RibbonControlsLibrary.dll");

            fileMasks.Add("Xceed.Wpf.Toolkit.dll");

            fileMasks.Add("Newtonsoft.Json.dll");

            //Biblio des services webapi
            fileMasks.Add("HtmlAgilityPack.dll");
            fileMasks.Add("Owin.dll");
            fileMasks.Add("Marvin.JsonPatch.dll");
            fileMasks.Add("Moq.dll");
            fileMasks.Add("Castle.Core.dll");
            fileMasks.Add("Test.IW.ServiceModel.Integration.NetCore.dll");
            fileMasks.Add("Test.IW.ServiceModel.Controllers.NetCore.dll");
            fileMasks.Add("IW.ServiceModel.Host.NetCore.dll");
            fileMasks.Add("IW.ServiceModel.Controllers.NetCore.dll");
            fileMasks.Add("IW.QualityTools.dll");
            fileMasks.Add("swashbuckle.*.dll");

        }

        public ServiceProvider(string currentClientConfiguration,
            ConfigurationType currentConfigurationType,
            ClientContextBase clientContext,
            bool useEndPointCache)
        {
            _useEndPointCache = useEndPointCache;

            _idCurrentThreadOwner = Thread.CurrentThread.ManagedThreadId;

            ClientContext = clientContext;
            if (ClientContext._serviceProvider == null)
            {
                ClientContext._serviceProvider = this;
            }

            string latency = ConfigurationManager.AppSettings.Get("LatencyTime");

            if (!string.IsNullOrEmpty(latency))
            {
                LatencyTime = int.Parse(latency, CultureInfo.InvariantCulture);
            }

            _defaultClientConfiguration = currentClientConfiguration;
            _defaultConfigurationType = currentConfigurationType;

            CurrentClientConfiguration = currentClientConfiguration;
            CurrentConfigurationType = currentConfigurationType;

            RegisterManagementEvents(DefaultWaitStrategy.Instance.Value);
        }

        public bool IsCurrentThreadOwner => _idCurrentThreadOwner == Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// Configuration par Défaut
        /// Permet de définir des configurations différentes en fonction des pays
        /// </summary>
        /// <returns></returns>
        public string CurrentClientConfiguration
        {
            get => _currentClientConfiguration;
            private set => _currentClientConfiguration = value;
        }

        public ConfigurationType CurrentConfigurationType
        {
            get => _currentConfigurationType;
            private set => _currentConfigurationType = value;
        }

        internal ClientConfiguration ClientConfiguration
        {
            get{ return _clientConfiguration; }
            private set{ _clientConfiguration = value; }
        }

        public ClientContextBase ClientContext
        {
            get { return _clientContext; }
            private set { _clientContext = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void CreateSingletonInstance(ClientContextBase clientContext)
        {
            lock (_padlock)
            {
                if (_singletonServiceProviderPrincipal != null)
                {
                    throw new InitializeServiceProviderException("ServiceProvider singleton instance already exists. Method CreateSingletonInstance has already been called.");
                }
                _singletonServiceProviderPrincipal = new ServiceProvider(clientContext);
                _singletonServiceProvider = _singletonServiceProviderPrincipal;
            }
        }

        /// <summary>
        /// Sert au contrat locaux (utilisé coté client) - cette methode est utilisée par le ServiceProxyFactoryBrigde
        /// </summary>
        /// <param name="contractDirectoryPath"></param>
        internal static void SetContractDirectory(string contractDirectoryPath)
        {
            ContractsAndServicesExplorer.SetClientContractsPath(contractDirectoryPath);
        }

        #region Chargement Config

        private static readonly object _loadConfigLock = new object();

        /// <summary>
        /// Mise à jour de la config avec la configuration initiale
        /// </summary>
        public void LoadDefaultConfig()
        {
            ChangeConfig(_defaultClientConfiguration, _defaultConfigurationType);
        }

        /// <summary>
        /// Change la config
        /// </summary>
        /// <param name="currentClientConfiguration"></param>
        /// <param name="currentConfigurationType"></param>
        public void ChangeConfig(string currentClientConfiguration, ConfigurationType currentConfigurationType)
        {

            lock (ClientConfiguration.LoadConfigLockAppDir)
            {
                // verrou supplémentaire pour être certain de ne pas chercher à réadresser le client configuration
                // pendant qu'il est utilisé dans un spécialisation de proxy.
                lock (_loadConfigLock)
                {
                    UnLoadCurrentConfig();

                    CurrentClientConfiguration = currentClientConfiguration;
                    CurrentConfigurationType = currentConfigurationType;

                    Trace.WriteLine("Chargement de la config : " + currentClientConfiguration + " - " + currentConfigurationType.ToString());
                    ClientConfiguration = new ClientConfiguration(null, this, _listManagementEvents, _useEndPointCache);
                    ClientConfiguration.LoadConfig(CurrentClientConfiguration, CurrentConfigurationType);
                }
            }
        }

        /// <summary>
        /// Charge la configuration courante.
        /// </summary>
        public void ChangeConfigWithCurrentConfigOfMainSingleton()
        {
            if(_singletonServiceProviderPrincipal == null)
            {
                throw new InitializeServiceProviderException("You must first call the method ServiceProvider.CreateSingletonInstance");
            }

            string clientConfiguration = string.Empty;

            ConfigurationType configurationType = ConfigurationType.Local;

            bool configurationModified = false;
            lock (_loadConfigLock)
            {
                if (!string.Equals(CurrentClientConfiguration, _singletonServiceProviderPrincipal.CurrentClientConfiguration)
                    || !Equals(CurrentConfigurationType, _singletonServiceProviderPrincipal.CurrentConfigurationType))
                {
                    clientConfiguration = _singletonServiceProviderPrincipal.CurrentClientConfiguration;
                    configurationType = _singletonServiceProviderPrincipal.CurrentConfigurationType;
                    configurationModified = true;
                }
            }

            if (configurationModified)
            {
                ChangeConfig(clientConfiguration, configurationType);
            }
        }

        /// <summary>
        /// Decharge la config courante, et ferme tous les services.
        /// </summary>
        public void UnLoadCurrentConfig()
        {
            if (ClientConfiguration != null)
            {
                CloseAllServices();

                ClientConfiguration.UnloadCurrentConfig();
                ClientConfiguration = null;
            }
        }

        #endregion Chargement Config

        #region ICallingEvents

        /// <summary>
        /// Permet d'enregistrer un appel de service
        /// Il est possible d'enregistrer plusieurs objets implentant ICallingEvents
        /// Il est obligatoire enregistrer un équivalent du UnregisterCallingEvents ci-dessous pour ne pas avoir de fuites mémoires sur les objets ICallingEvents
        /// Pour les ws "serveur" l'enregistrement d'un ICallingEvents est fait automatiquement par le ServerCallingManagement
        /// Pour les ws "client", il est préférable de créer une classe spéciale héritrée de ServiceProvider, voir par exemple le ServiceProvider du webdav
        /// ou le systeme envoi dans le WEB et l'implémentation accompagnées pour voir une méthode pratique hors ws
        /// </summary>
        public void RegisterCallingEvents(IServiceProviderCallEvents serviceProviderCallEvents)
        {
            _listCallingEventsLock.EnterWriteLock();
            try
            {
                if (_listCallingEvents == null)
                {
                    _listCallingEvents = new List<IServiceProviderCallEvents>();
                }
                _listCallingEvents.Add(serviceProviderCallEvents);

                serviceProviderCallEvents.OnRegister(this);
            }
            finally
            {
                _listCallingEventsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Permet de supprimer l'enregistrement d'un objet implentant ICallingEvents, il faut faire un Unregister en fin de vie de l'objet enregistré pour ne pas avoir de fuites mémoires
        /// Il faut enregistrer un équivalent du UnregisterCallingEvents ci-dessous pour ne pas avoir de fuites mémoires sur les objets ICallingEvents
        /// Pour les ws "serveur" ce Unregister est automatique
        /// Pour les ws "client", il est préférablde créer une classe spéciale héritrée de ServiceProvider, voir par exemple le ServiceProvider du webdav
        /// ou le systeme envoi dans le WEB et l'implémentation accompagnées pour voir une méthode pratique hors ws
        /// </summary>
        public void UnRegisterCallingEvents(IServiceProviderCallEvents serviceProviderCallEvents)
        {
            _listCallingEventsLock.EnterWriteLock();
            try
            {
                InternalUnRegisterCallingEvents(serviceProviderCallEvents);
            }
            finally
            {
                _listCallingEventsLock.ExitWriteLock();
            }
        }

        #endregion ICallingEvents

        #region Service management

        public void RegisterManagementEvents(IServiceProviderManagementEvents serviceProviderManagementEvents)
        {
            _listManagementEventsLock.EnterWriteLock();
            try
            {
                if (_listManagementEvents == null)
                {
                    _listManagementEvents = new List<IServiceProviderManagementEvents>();
                }
                _listManagementEvents.Add(serviceProviderManagementEvents);
            }
            finally
            {
                _listManagementEventsLock.ExitWriteLock();
            }
        }

        public void UnRegisterManagementEvents(IServiceProviderManagementEvents serviceProviderManagementEvents)
        {
            _listManagementEventsLock.EnterWriteLock();
            try
            {
                InternalUnRegisterManagementEvents(serviceProviderManagementEvents);
            }
            finally
            {
                _listManagementEventsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Enleve tous les abonnements au call et management event, à utiliser quand on n'a plus besoin du ServiceProvider pour eviter les fuites
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UnRegisterAllEvents()
        {
            _listCallingEventsLock.EnterWriteLock();
            try
            {
                while (_listCallingEvents != null
                    && _listCallingEvents.Count > 0)
                {
                    InternalUnRegisterCallingEvents(_listCallingEvents[0]);
                }
            }
            finally
            {
                _listCallingEventsLock.ExitWriteLock();
            }
            _listManagementEventsLock.EnterWriteLock();
            try
            {
                while (_listManagementEvents != null
                    && _listManagementEvents.Count > 0)
                {
                    InternalUnRegisterManagementEvents(_listManagementEvents[0]);
                }
            }
            finally
            {
                _listManagementEventsLock.ExitWriteLock();
            }
        }
        #endregion Service management

        internal void OnBeforeCall(string serviceName, string methodName, ServiceEndpoint serviceEndpoint)
        {
            Interlocked.Increment(ref _globalCallCounter);
            Interlocked.Increment(ref _callCounter);

            _listCallingEventsLock.EnterReadLock();
            try
            {
                _existCallingEvents = _listCallingEvents != null;
                if (_existCallingEvents)
                {
                    _pendingCallDescription = new CallDescription
                                              {
                                                  ServiceName = serviceName,
                                                  MethodName = methodName,
                                                  EndPoint = serviceEndpoint,
                                                  NumCall = ++_numCall,
                                                  BeforeCallTime = DateTime.Now
                                              };
                    foreach (IServiceProviderCallEvents serviceProviderCallEvents in _listCallingEvents)
                    {
                        serviceProviderCallEvents.BeforeCall(_pendingCallDescription);
                    }
                    _pendingCallDescription.Watch = Stopwatch.StartNew();
                }
            }
            finally
            {
                _listCallingEventsLock.ExitReadLock();
            }

            // Sert pour simuler des délais de réseau lents !
            if (LatencyTime > 0)
            {
                Thread.Sleep(LatencyTime);
            }
        }

        internal void OnAfterCall(Dictionary<string, object> scope)
        {
            _listCallingEventsLock.EnterReadLock();
            try
            {
                if (_listCallingEvents != null && _pendingCallDescription != null)
                {
                    if (_pendingCallDescription.Watch != null)
                    {
                        _pendingCallDescription.Watch.Stop();
                    }

                    foreach (IServiceProviderCallEvents serviceProviderCallEvents in _listCallingEvents)
                    {
                        if (scope.ContainsKey(ContextNamesBase.SqlTraces))
                        {
                            _pendingCallDescription.SqlTraces = (Collection<SqlTrace>)scope[ContextNamesBase.SqlTraces];
                        }
                        if (scope.ContainsKey(ContextNamesBase.SqlQueries))
                        {
                            _pendingCallDescription.SqlQueries = (Collection<SqlQuery>)scope[ContextNamesBase.SqlQueries];
                        }
                        serviceProviderCallEvents.AfterCall(_pendingCallDescription);
                    }
                }
            }
            finally
            {
                _pendingCallDescription = null;
                _listCallingEventsLock.ExitReadLock();
            }
        }

        internal void OnCreateChannel(ChannelFactory channelFactory)
        {
            _listCallingEventsLock.EnterReadLock();
            try
            {
                if (_listCallingEvents != null)
                {
                    foreach (IServiceProviderCallEvents serviceProviderCallEvents in _listCallingEvents)
                    {
                        serviceProviderCallEvents.OnCreateChannel(channelFactory);
                    }
                }
            }
            finally
            {
                _listCallingEventsLock.ExitReadLock();
            }
        }

        internal bool OnExceptionCall(Exception ex, int retryCount)
        {
            bool retry = false;
            if (_listManagementEvents != null && _listManagementEvents.Count > 0)
            {
                foreach (IServiceProviderManagementEvents serviceProviderManagementEvents in _listManagementEvents)
                {
                    IServiceProviderManagementInternalEvents serviceProviderManagementInternalEvents = serviceProviderManagementEvents as IServiceProviderManagementInternalEvents;

                    if (serviceProviderManagementInternalEvents != null)
                    {
                        retry = retry || serviceProviderManagementInternalEvents.OnExceptionCall(ex, retryCount, this);
                    }
                }
            }
            return retry;
        }

        internal void DoUnhandledServiceException(UnhandledServiceException unhandledServiceException)
        {
            if (_listManagementEvents != null)
            {
                foreach (IServiceProviderManagementEvents serviceProviderManagementEvents in _listManagementEvents)
                {
                    serviceProviderManagementEvents.UnhandledServiceException(unhandledServiceException);
                }
            }
        }

        /// <summary>
        /// Fermer un web service dont le type du contrat est donné en argument
        /// </summary>
        /// <param name="typeContractName"></param>
        public void CloseService(Type typeContractName)
        {
            ServiceProxyFactoryBase proxyFactory = ClientConfiguration.FindProxyFactoryByContractType(typeContractName);

            if (proxyFactory != null)
            {
                proxyFactory.CloseService(true);
            }
            else
            {
                throw new ContractNotExistException(string.Format(CultureInfo.InvariantCulture, ConstClass.MessageContractNotExistException, typeContractName, CurrentClientConfiguration, CurrentConfigurationType));
            }
        }

        /// <summary>
        /// Fermer tous les services proxy WCF
        /// </summary>
        public void CloseAllServices()
        {
            ClientConfiguration.CloseAllServices();
        }

        private void InternalUnRegisterCallingEvents(IServiceProviderCallEvents serviceProviderCallEvents)
        {
            if (_listCallingEvents == null || !_listCallingEvents.Contains(serviceProviderCallEvents))
            {
                throw new Exception("UnRegisterCallingEvents fail : " + serviceProviderCallEvents + " not found");
            }
            serviceProviderCallEvents.OnUnRegister();
            _listCallingEvents.Remove(serviceProviderCallEvents);
            if (_listCallingEvents.Count == 0)
            {
                _listCallingEvents = null;
            }
        }

        private void InternalUnRegisterManagementEvents(IServiceProviderManagementEvents serviceProviderManagementEvents)
        {
            if (_listManagementEvents == null || !_listManagementEvents.Contains(serviceProviderManagementEvents))
            {
                throw new Exception("UnRegisterManagementEvents fail : " + serviceProviderManagementEvents + " not found");
            }
            _listManagementEvents.Remove(serviceProviderManagementEvents);
            if (_listManagementEvents.Count == 0)
            {
                _listManagementEvents = null;
            }
        }

        /// <summary>
        /// Implémentation de la méthode héritée de l'interface IServiceProvider qui permet de renvoyer le service voulu en appelant la méthode héritée de ServiceProvider
        /// </summary>
        public TService GetService<TService>()
        {
            if (ServiceProviderHelperBase.TestServiceProvider != null)
            {
                return ServiceProviderHelperBase.TestServiceProvider.GetService<TService>();
            }

            if (ClientConfiguration == null)
            {
                LoadDefaultConfig();
            }

            ServiceProxyFactoryBase proxyFactory = ClientConfiguration.FindProxyFactoryByContractType(typeof(TService));

            if (proxyFactory != null)
            {
                try
                {
                    return proxyFactory.GetService<TService>(ClientContext, this);
                }
                catch (Exception ex)
                {
                    Trace.Write(ex, "ServiceProvider.GetService: First exception.", Diagnostics.TraceLevel.Error);
                    if (OnExceptionCall(ex, 0))
                    {
                        try
                        {
                            return proxyFactory.GetService<TService>(ClientContext, this);
                        }
                        catch (Exception ex2)
                        {
                            Trace.Write(ex2, "ServiceProvider.GetService: Second exception.", Diagnostics.TraceLevel.Error);
                            throw;
                        }
                    }
                    throw;
                }
            }
            
            throw new ContractNotExistException(string.Format(CultureInfo.InvariantCulture, ConstClass.MessageContractNotExistException, typeof(TService).ToString(), CurrentClientConfiguration, CurrentConfigurationType));
        }

        /// <summary>
        /// Libération des ressources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Déchargement des ressources
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnLoadCurrentConfig();
                UnRegisterAllEvents();

                if (!_sharesPrincipalLocks)
                {
                    _listCallingEventsLock.Dispose();
                    _listManagementEventsLock.Dispose();
                }
            }
        }
    }

    public class CallDescription
    {
        public ServiceEndpoint EndPoint { get; internal set; }

        public string ServiceName { get; internal set; }

        public string MethodName { get; internal set; }

        public int NumCall { get; internal set; }

        public DateTime BeforeCallTime { get; set; }

        public Stopwatch Watch { get; set; }

        public object State { get; set; }
        public Collection<SqlTrace> SqlTraces { get; internal set; }
        public Collection<SqlQuery> SqlQueries { get; internal set; }
    }
}
