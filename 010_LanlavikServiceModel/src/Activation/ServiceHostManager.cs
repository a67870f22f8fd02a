#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using Lanlavik.Data.Tracing;
using Lanlavik.Configuration;
using Lanlavik.Reflection;
using Lanlavik.ServiceModel.Activation.Configuration;
using Lanlavik.ServiceModel.Dispatcher;
using Trace = Lanlavik.Diagnostics.Trace;
using TraceLevel = Lanlavik.Diagnostics.TraceLevel;
using ManagementTrace = Lanlavik.Diagnostics.ManagementTrace;

#endregion

namespace Lanlavik.ServiceModel.Activation
{
    /// <summary>
    /// Classe permettant d'initialiser les services d'une application
    /// </summary>
    internal class ServiceHostManager : IDisposable
    {
        #region Constants

        private const string _openService = "OpenService : {0}";
        private const string _closeService = "CloseService : {0}";
        private const string _checkService = "CheckService : {0} inactif depuis {1} (délai max={2} sec.)";
        private const string _closeServiceFaild = "CloseService {0} refusé, il est utilisé par une autre application";
        private const string _closeServiceNotOpen = "La fermeture du service '{0}' ne sera pas effectué car le service n'est pas ouvert.";
        private const string _errorOpeningServices = "Ouverture des services impossible. Tentative {0}. Exception : {1}.";
        private const string _retryForNetworkServices = "Erreur à l'ouverture des services réseaux (net.tcp). Une nouvelle tentative va être effectuée... Exception : {0}.";
        private const string _ignoringNetworkServices = "Mode dégradé. Les services réseaux (net.tcp) seront désactivés suite à l'erreur précédente : {0}.";
        private const string _ignoringUnreachableHost = "Mode dégradé. L'hôte '{0}' ne répond pas et sera ignoré dans les prochains services : {1}";
        private const string _errorOpeningHttpServices = "Mode dégradé. Les services http seront désactivés suite à l'erreur précédente : {0}.";
        private const string _retryOpeningServices = "Ouverture des services: Une nouvelle tentative va être effectuée...";
        private const string _successOpeningServicesAfterRetry = "Les services sont ouvert après plusieurs tentatives. Certains services sont peut être inaccessibles (mode dégradé), consultez les messages précédents.";
        private const string _successOpeningServices = "Les services sont ouverts.";
        private const string _retryLocalServicesOnly = "Mode dégradé. Ouverture des services: Une nouvelle tentative va être effectuée sans les services réseaux (net.tcp). Seul les services locaux (net.pipe) seront accessibles.";
        private const string _openSvcManagerNoSvcToHost = "ServiceHostManager.OpenServiceManagerService: Aucun service à héberger. Aucun endpoint vers ServiceManager ne sera ouvert.";
        private const string _openingSvcManager = "ServiceHostManager.OpenServiceManagerService: Ouverture du service ServiceManager...";

        #endregion

        #region Fields of ServiceHostManager

        private readonly Boolean _debugMode;

        #endregion

        #region Public events

        public event EventHandler<LoadedConfigurationEventArgs> LoadedConfiguration;
        public event EventHandler<ClosedServiceEventArgs> ClosedService;
        public event EventHandler<ClosedChannelEventArgs> ClosedChannel;
        public event EventHandler<OpenedChannelEventArgs> OpenedChannel;
        public event EventHandler<OpenedServiceEventArgs> OpenedService;
        public event EventHandler<LogEventArgs> Log;

        #endregion

        #region Event Fires

        private void OnLoadedConfiguration(LoadedConfigurationEventArgs args)
        {
            #region Mouchard du Mercredi 13/07/2011
            Trace.WriteLine("ServiceHostManager.OnLoadedConfiguration", TraceLevel.Info);
            #endregion

            if (LoadedConfiguration != null)
                this.LoadedConfiguration(this, args);
        }

        private void OnClosedService(ClosedServiceEventArgs args)
        {
            if (this.ClosedService != null)
                this.ClosedService(this, args);
        }

        private void OnClosedChannel(ClosedChannelEventArgs args)
        {
            if (this.ClosedChannel != null)
                this.ClosedChannel(this, args);
        }

        private void OnOpenedChannel(OpenedChannelEventArgs args)
        {
            if (this.OpenedChannel != null)
                this.OpenedChannel(this, args);
        }

        private void OnOpenedService(OpenedServiceEventArgs args)
        {
            if (this.OpenedService != null)
                this.OpenedService(this, args);
        }

        private void OnLog(LogEventArgs args)
        {
            if (this.Log != null)
                this.Log(this, args);
        }

        #endregion

        #region Fields de ServiceHostManager

        /// <summary>
        /// Element reflétant la configuration du Wcf.Services.Config
        /// </summary>
        private readonly ServicesConfiguration _servicesConfiguration = new ServicesConfiguration();
        /// <summary>
        /// Dictionnaire permettant de récupérer les Hosts (sous forme d'objet CustomServiceHost)
        /// à partir du nom de l'implémentation du service ouvert
        /// </summary>
        private readonly Dictionary<String, CustomServiceHost> _serviceHostCollection = new Dictionary<string, CustomServiceHost>();
        /// <summary>
        /// Structure triée permettant de récupérer le compteur de référence à partir du
        /// nom du service : Référence : _serviceHostCollection
        /// </summary>
        private readonly SortedList<String, Int32> _compteurRefService = new SortedList<String, Int32>();
        /// <summary>
        /// Host de service permettant de manager les services (éventuellement commun à plusieurs applications si
        /// configuration identique)
        /// </summary>
        private CustomServiceHost _hostServiceManager = null;
        private readonly List<Func<CustomServiceHost, Int32, Exception, Func<CustomServiceHost, CustomServiceHost>, Tuple<bool, CustomServiceHost>>> _onOpenExceptionHandlers = new List<Func<CustomServiceHost, Int32, Exception, Func<CustomServiceHost, CustomServiceHost>, Tuple<bool, CustomServiceHost>>>();

        #endregion

        #region Constructor de ServiceHostManager

        public ServiceHostManager()
        {
            this._debugMode = ServiceApplicationBase.Instance.IsDebugMode;
            // Order matters: the timed network retry runs first, then dropping a busy net.tcp
            // host, then dropping all net.tcp, then http, and net.pipe only as the last resort.
            this._onOpenExceptionHandlers.Add(this.RetryFor30SecMaxIfErrorOpeningNetworkServices);
            this._onOpenExceptionHandlers.Add(this.RetryWithoutNetTcpHost);
            this._onOpenExceptionHandlers.Add(this.RetryWithoutNetTcpServicesIfErrorOpeningNetworkServices);
            this._onOpenExceptionHandlers.Add(this.RetryWithoutHttpServicesIfErrorOpeningHttpServices);
            this._onOpenExceptionHandlers.Add(this.RetryWithNetPipeServicesOnly);

            // Every LogEvent call ends up in Trace through this handler, even when no outside
            // subscriber is attached.
            this.Log += new EventHandler<LogEventArgs>(ServiceHostManager_Log);
            // Static event subscription: it keeps this instance reachable for as long as
            // AnonymousAccessAttribute is.
            AnonymousAccessAttribute.ApplyDispatchBehaviorEvent += new AnonymousAccessEventHandler(AnonymousAccessAttribute_ApplyDispatchBehaviorEvent);
        }        
        
        #endregion

        /// <summary>
        /// Permet de mettre en place le traitement générique des action en anonymous
        /// </summary>
        private void AnonymousAccessAttribute_ApplyDispatchBehaviorEvent(object sender, AnonymousAccessEventArgs e)
        {
            // Only the first message inspector that implements IAuthentificationInspector is given
            // the action; with none, the operation is not registered as anonymous.
            IAuthentificationInspector inspector = e.DispatchOperation.Parent.MessageInspectors
                .FirstOrDefault(message => message is IAuthentificationInspector) as IAuthentificationInspector;
            if (inspector != null)
                inspector.AddAnonymous(e.OperationDescription.Messages[0].Action);
        }

        private void ServiceHostManager_Log(object sender, LogEventArgs e)
        {
            Trace.WriteLine(e.MessageLog, e.TraceLevel);
        }

        /// <summary>
        /// Construit l'instance de ServiceHost associée à ServiceManager si une
        /// exception est déclenchée lors de l'ouverture du ServiceHost précédent
        /// </summary>
        /// <param name="serviceHostInError">ServiceHost en erreur</param>
        /// <returns>Instance de ServiceHost associée à ServiceManager</returns>
        private CustomServiceHost BuildHostServiceManagerWhenException(CustomServiceHost serviceHostInError)
        {
            // The service manager host is rebuilt from a new ServiceManager instance rather than
            // from the failed host's description.
            var serviceManager = new ServiceManager(this);
            return new CustomServiceHost(serviceManager);
        }

        private CustomServiceHost BuildServiceHostWhenException(CustomServiceHost serviceHostInError)
        {
            // The rebuilt host takes the same service type, so the current IgnoredBindings,
            // IgnoredHost and FilterBinding settings apply to its endpoints.
            return new CustomServiceHost(serviceHostInError.Description.ServiceType);
        }

        /// <summary>
        /// Ouvre le service en charge de la gestion des service (ServiceManager)
        /// </summary>
        private void OpenServiceManagerService()
        {
            // With nothing to host, no ServiceManager endpoint is opened and _hostServiceManager
            // stays null; Dispose checks for that.
            if (!_servicesConfiguration.HasAnyServiceToHost())
            {
                LogEvent(_openSvcManagerNoSvcToHost, TraceLevel.Warning);
                return;
            }
            var serviceManager = new ServiceManager(this);
            _hostServiceManager = new CustomServiceHost(serviceManager);
            Exception returnedException;
            if (!TryOpenServiceHost(ref _hostServiceManager, BuildHostServiceManagerWhenException, out returnedException))
            {
                    throw returnedException;
            }
        }

        private bool TryOpenServiceHost(ref CustomServiceHost serviceHost, Func<CustomServiceHost, CustomServiceHost> buildServiceHostWhenException, out Exception returnedException)
        {
            returnedException = null;
            Boolean successfulOpened = true;
            Int32 nbRetry = 0;
            Exception firstError = null;
            // The loop only ends through a return: on success, or when no handler accepts the
            // error, the rebuilt host has no endpoints, or 50 retries are reached.
            while (successfulOpened)
            {
                try
                {
                    this.LogEvent(_openingSvcManager, TraceLevel.Info);
                    serviceHost.Open();

                    if (nbRetry > 0)
                        this.LogEvent(_successOpeningServicesAfterRetry, TraceLevel.Error);
                    else
                        this.LogEvent(_successOpeningServices, TraceLevel.Info);
                    
                    return true;
                }
                catch (Exception e)
                {
                    if (nbRetry == 0)
                        firstError = e;

                    this.LogEvent(String.Format(CultureInfo.CurrentCulture, _errorOpeningServices, nbRetry
                        , String.Join(" - ", e.GetType().Name, e.Message)), TraceLevel.Error);
                    
                    Trace.Write(e, string.Format(CultureInfo.InvariantCulture, "ServiceHostManager.OpenServiceManagerService: {0}",
                        nbRetry), TraceLevel.Warning);

                    // The failed host is aborted before any handler runs, since a WCF host cannot
                    // be opened again after a failed Open.
                    serviceHost.Abort();
                    successfulOpened = false;

                    // Handlers are tried in the order the constructor added them; the first that
                    // returns true wins and the others are skipped for this attempt.
                    foreach (var handlerFunc in _onOpenExceptionHandlers)
                    {
                        var result = handlerFunc(serviceHost, nbRetry, e, buildServiceHostWhenException);
                        if (result.Item1)
                        {
                            // A handler that accepts the error but returns no host gets a fresh
                            // host from the builder passed in, so the next Open always works on a
                            // new instance after the Abort above.
                            serviceHost = result.Item2 ?? buildServiceHostWhenException(serviceHost);
                            successfulOpened = true;
                            break;
                        }
                    }

                    // A rebuilt host can end up with no endpoint once bindings or hosts are
                    // filtered out; opening it would not help, so the loop stops and reports the
                    // first error.
                    successfulOpened = successfulOpened && serviceHost.Description.Endpoints.Any();
                    // Hard cap: at most 51 Open calls in all (attempt 0 plus 50 retries), whatever
                    // the handlers decide.
                    successfulOpened = successfulOpened && nbRetry < 50;

                    if (successfulOpened)
                    {
                        nbRetry++;
                        this.LogEvent(String.Format(CultureInfo.CurrentCulture, _retryOpeningServices), TraceLevel.Warning);
                    }
                    else
                    {
                        // The error reported at the end is the first one, not the last, because
                        // later errors may come from hosts already reduced by degraded modes.
                        this.LogEvent(String.Format(CultureInfo.CurrentCulture, _errorOpeningServices, nbRetry
                        , String.Join(" - ", firstError.GetType().Name, firstError.Message)), TraceLevel.Error);

                        Trace.Write(firstError, string.Format(CultureInfo.InvariantCulture
                            , "ServiceHostManager.OpenServiceManagerService(). Première exception. Échec définitif après {0} tentative(s).",
                            nbRetry), TraceLevel.Error);
                        // Callers receive the first exception and decide whether to throw it.
                        returnedException = firstError;
                        return false;
                    }
                }
            }

            return false;
        }

        private Tuple<bool, CustomServiceHost> RetryWithoutHttpServicesIfErrorOpeningHttpServices(CustomServiceHost serviceHost, int nbRetry, Exception e, Func<CustomServiceHost, CustomServiceHost> buildServiceHost)
        {
            if (IsErrorOpeningHttpServices(e))
            {
                // The pattern is added only once; the second http error of this kind is not
                // accepted here, so the chain moves on to the next handler.
                if (!CustomServiceHost.IgnoredBindings.Contains("(?i)http"))
                {
                    this.LogEvent(String.Format(CultureInfo.CurrentCulture, _errorOpeningHttpServices, e.Message), TraceLevel.Error);
                    // IgnoredBindings is static, so this degraded mode also holds for every host
                    // built later in the process, not only this one.
                    CustomServiceHost.IgnoredBindings.Add("(?i)http");
                    return new Tuple<bool, CustomServiceHost>(true, buildServiceHost(serviceHost));
                }
            }

            return new Tuple<bool, CustomServiceHost>(false, null);
        }

        private static bool IsErrorOpeningHttpServices(Exception e)
        {
            // Only an AddressAccessDeniedException whose message names HTTP counts; the
            // case-insensitive search keeps other access-denied errors out.
            return
                e != null
                && e is AddressAccessDeniedException
                && e.Message != null
                && e.Message.IndexOf("HTTP", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        private Tuple<bool, CustomServiceHost> RetryWithoutNetTcpServicesIfErrorOpeningNetworkServices(CustomServiceHost serviceHost, int nbRetry, Exception e, Func<CustomServiceHost, CustomServiceHost> buildServiceHost)
        {
            if (IsErrorOpeningNetworkServices(e))
            {
                // Same one-time rule as for http: once net.tcp is ignored, a later network error
                // falls through to the net.pipe only handler.
                if (!CustomServiceHost.IgnoredBindings.Contains("NetTcpBinding(?i)"))
                {
                    this.LogEvent(String.Format(CultureInfo.CurrentCulture, _ignoringNetworkServices, e.Message), TraceLevel.Error);
                    CustomServiceHost.IgnoredBindings.Add("NetTcpBinding(?i)");
                    return new Tuple<bool, CustomServiceHost>(true, buildServiceHost(serviceHost));
                }
            }

            return new Tuple<bool, CustomServiceHost>(false, null);
        }

        private Tuple<bool, CustomServiceHost> RetryWithNetPipeServicesOnly(CustomServiceHost serviceHost, int nbRetry, Exception e, Func<CustomServiceHost, CustomServiceHost> buildServiceHost)
        {
            // Runs only when no filter is set, which the finally block below always restores.
            if (String.IsNullOrEmpty(CustomServiceHost.FilterBinding))
            {
                this.LogEvent(String.Format(CultureInfo.CurrentCulture, _retryLocalServicesOnly), TraceLevel.Error);
                try
                {
                    // The filter is set only while the host is being built: the returned host
                    // keeps net.pipe endpoints only, and hosts built afterwards are built without
                    // the filter.
                    CustomServiceHost.FilterBinding = "netNamedPipeBinding";
                    return new Tuple<bool, CustomServiceHost>(true, buildServiceHost(serviceHost));
                }
                finally
                {
                    CustomServiceHost.FilterBinding = null;
                }
            }

            return new Tuple<bool, CustomServiceHost>(false, null);
        }

        private Tuple<bool, CustomServiceHost> RetryFor30SecMaxIfErrorOpeningNetworkServices(CustomServiceHost serviceHost, int nbRetry, Exception e, Func<CustomServiceHost, CustomServiceHost> buildServiceHost)
        {
            if (IsErrorOpeningNetworkServices(e))
            {
                // The retry message is logged even when the wait limit is reached and no retry
                // follows from here.
                this.LogEvent(String.Format(CultureInfo.CurrentCulture, _retryForNetworkServices, e.Message), TraceLevel.Warning);
                // Up to 10 waits of 3 seconds, about 30 seconds in all; with nbRetry at 10 or more
                // the error passes on to the next handlers.
                if (nbRetry < 10)
                {
                    // Blocks the calling thread; the whole start-up waits for the socket to be
                    // freed.
                    Thread.Sleep(3000);
                    return new Tuple<bool, CustomServiceHost>(true, buildServiceHost(serviceHost));
                }
            }

            return new Tuple<bool, CustomServiceHost>(false, null);
        }

        private static bool IsErrorOpeningNetworkServices(Exception e)
        {
            // A network error is a CommunicationException wrapping a SocketException, or an
            // AddressAlreadyInUseException itself; Mono's HTTP listener raises a busy port as a bare SocketException.
            return e is CommunicationException && (e.InnerException is SocketException || e is AddressAlreadyInUseException) || e is SocketException;
        }

        private Tuple<bool, CustomServiceHost> RetryWithoutNetTcpHost(CustomServiceHost serviceHost, int nbRetry, Exception e, Func<CustomServiceHost, CustomServiceHost> buildServiceHost)
        {
            if (e is AddressAlreadyInUseException)
            {
                // ChannelDispatchers is read from the aborted host; only the first endpoint of
                // each dispatcher is looked at.
                foreach (var channelDispatcher in serviceHost.ChannelDispatchers.OfType<ChannelDispatcher>())
                {
                    if (channelDispatcher.Endpoints.Any())
                    {
                        Uri channelUri = channelDispatcher.Endpoints[0].EndpointAddress.Uri;
                        if (channelUri.Scheme.Equals("net.tcp", StringComparison.OrdinalIgnoreCase))
                        {
                            // Authority holds host and port, so one busy port is ignored without
                            // dropping other ports on the same host.
                            string host = channelUri.Authority;
                            // One new host is ignored per failure; each further failure can add
                            // the next net.tcp authority.
                            if (!CustomServiceHost.IgnoredHost.Contains(host))
                            {
                                LogEvent(String.Format(CultureInfo.CurrentCulture, _ignoringUnreachableHost, host, e.Message), TraceLevel.Error);
                                CustomServiceHost.IgnoredHost.Add(host);
                                return new Tuple<bool, CustomServiceHost>(true, buildServiceHost(serviceHost));
                            }
                        }
                    }
                }
            }

            return new Tuple<bool, CustomServiceHost>(false, null);
        }

        /// <summary>
        /// Permet l'ouverture des services persistants.
        /// Un service persistant est un service qui n'est pas fermé même
        /// si les clients gérés dans la collection dans le métier sont vides.
        /// IN-364 Le service Gestion Commerciale ne se ferme jamais.
        /// </summary>
        private void OpenPersistentServices()
        {
            try
            {
                foreach (var serviceKey in _servicesConfiguration.ServiceParameterCollection.Keys)
                {
                    foreach (var endPoint in _servicesConfiguration.ServiceParameterCollection[serviceKey].ServiceEndPointCollection.Values)
                    {
                        if (endPoint.Persistent)
                        {
                            // Looked up by address, so the service found may differ from
                            // serviceKey if two services share an address in the configuration.
                            var serviceParameter = GetServiceParameter(endPoint.Address);
                            CustomServiceHost host;
                            Exception returnedException;

                            // Breaks the inner loop: once one persistent endpoint opened the
                            // service, the other endpoints of the same service are not opened
                            // again.
                            if (TryOpenService(serviceParameter, out host, out returnedException))
                                break;

                            // An InvalidOperationException with a built host is taken as the sign
                            // that all its endpoints were filtered out by a degraded mode.
                            if (returnedException != null && returnedException is InvalidOperationException && host != null)
                            {
                                var msg = string.Format(CultureInfo.InvariantCulture,
                                    "{3}: Le service '{0}' ne peut pas être ouvert. " +
                                    "Ses point d'accès ont probablement été ignorés (mode dégradé), " +
                                    "ou alors la configuration des services est incohérente. " +
                                    "Vérifiez dans les messages précédents si le binding '{1}' a été " +
                                    "désactivé lors du démarrage de l’hébergeur de services. " +
                                    "Sinon, vérifier la configuration Wcf.Services.Config. " +
                                    "Exception: {2} - {4}",
                                    serviceKey,
                                    endPoint.Binding ?? string.Empty,
                                    returnedException.GetType().Name,
                                    "ServiceHostManager.OpenPersistentServices",
                                    returnedException.Message);
                                // If the host still has endpoints (or they cannot be read), the
                                // failure is not caused by filtering and start-up stops; otherwise
                                // only a warning is logged.
                                var isFatal = host?.Description?.Endpoints?.Any() ?? true;
                                LogEvent(msg, isFatal ? TraceLevel.Error : TraceLevel.Warning);
                                Trace.Write(returnedException, msg, isFatal ? TraceLevel.Error : TraceLevel.Warning);
                                if (isFatal)
                                    throw returnedException;
                                break;
                            }
                            else
                            {
                                // Any other failure stops the opening of persistent services, and
                                // LoadConfiguration with it.
                                throw returnedException;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Write(ex, "OpenPersistentServices", TraceLevel.Error);
                throw;
            }
        }

        /// <summary>
        /// Charge le fichier de configuration (Wcf.Services.XML) et ouvre le service
        /// hébergeaire (si disponible)
        /// Ouvre tous les services persistants (qui ne doivent jamais se fermer)
        /// </summary>
        /// <param name="implementationPath">Chemin sur le disque contenant le fichier de configuration (Wcf.Services.XML)</param>
        public void LoadConfiguration(String implementationPath)
        {
            #region Mouchard du Jeudi 11/08/2011
            Trace.WriteLine("ServiceHostManager.LoadConfiguration(implementationPath=" + implementationPath + ")", TraceLevel.Info);
            #endregion

            // Order matters: the configuration is loaded and published before the ServiceManager
            // host opens, and persistent services open only after it.
            _servicesConfiguration.LoadConfiguration(implementationPath);
            LoadedConfigurationEventArgs args = new LoadedConfigurationEventArgs(_servicesConfiguration.ServiceParameterCollection);
            OnLoadedConfiguration(args);

            ServiceApplicationBase.Instance.InternalLoadConfigurations(_servicesConfiguration.ServiceParameterCollection.Values.ToList());

            #region Mouchard du Jeudi 11/08/2011
            Trace.WriteLine("ServiceHostManager.LoadConfiguration :\u202FOpenServiceManagerService", TraceLevel.Info);
            #endregion
            this.OpenServiceManagerService();

            #region Mouchard du Jeudi 11/08/2011
            Trace.WriteLine("ServiceHostManager.LoadConfiguration :\u202FOpenPersistentServices", TraceLevel.Info);
            #endregion
            // A failure in either open call leaves the web servers unmounted, since the exception
            // leaves this method.
            this.OpenPersistentServices();
            if (ServiceApplicationBase.Instance.IsDebugWebMode || SetupParameters.Default.Service.MountWebServersOnStart.GetValueOrDefault())
                WebHostManagerHelper.MountWebServerLocally();
        }

        /// <summary>
        /// Vérifie si le délai maximum d'utilisation du service a expiré.
        /// Dans ce cas on l'enlève de la collection
        /// </summary>
        public void CheckServiceHosts()
        {
            // Every idle host is looked at, over a copy since closing changes the dictionary: a
            // persistent host is idle as well but InternalCloseService keeps it open.
            foreach (var serviceHost in _serviceHostCollection.Values.ToList())
            {
                if (serviceHost.CanClose)
                {
                    var serviceName = serviceHost.Description.Name ?? string.Empty;
                    LogEvent(String.Format(CultureInfo.CurrentCulture, _checkService, serviceName, serviceHost.Chrono.Elapsed, serviceHost.MaxDelayUnloadServiceInSeconds));
                    // The first endpoint address is used to find the configuration entry back;
                    // InternalCloseService then removes the host from the dictionary.
                    String address = serviceHost.Description.Endpoints[0].Address.ToString();
                    InternalCloseService(_servicesConfiguration.FindService(address));
                }
            }
        }

        /// <summary>
        /// Permet grâce à l'adresse d'un EndPoint d'indiquer si le service associé est déjà ouvert
        /// </summary>
        /// <param name="address">Adresse de l'EndPoint du service associé</param>
        /// <returns>TRUE si le service est déjà ouvert</returns>
        public Boolean IsOpenService(String address)
        {
            return IsOpenService(_servicesConfiguration.FindService(address));
        }

        /// <summary>
        /// Permet grâce à une definition de service de configuration d'indiquer si le service associé est déjà ouvert
        /// </summary>
        /// <param name="serviceParameter">Définition de service de configuration</param>
        /// <returns>TRUE si le service est déjà ouvert</returns>
        private Boolean IsOpenService(ServiceParameter serviceParameter)
        {
            // Keyed by implementation type, so two configuration entries with the same
            // implementation share one host and one counter.
            return _serviceHostCollection.ContainsKey(serviceParameter.ImplementationType);
        }

        /// <summary>
        /// Ouvre le service dont l'adresse est donnée en paramètre
        /// </summary>
        /// <param name="address">Adresse de l'EndPoint du service à ouvrir</param>
        public void OpenService(String address)
        {
            var serviceParameter = GetServiceParameter(address);
            OpenService(serviceParameter);
        }

        /// <summary>
        /// Renvoie le ServiceParameter associé à l'adresse d'un endpoint passée en paramètre
        /// </summary>
        /// <param name="address">Adresse de l'endpoint</param>
        /// <returns>Le service associé à l'adresse d'un endpoint passée en paramètre</returns>
        /// <exception cref="AddressNotExistException">Lancée lorsque aucun service ne correspond à l'adresse passée en paramètre</exception>
        private ServiceParameter GetServiceParameter(string address)
        {
            ServiceParameter serviceParameter = _servicesConfiguration.FindService(address);
            if (serviceParameter == null)
                throw new AddressNotExistException(String.Format(CultureInfo.InvariantCulture, "L’adresse que vous essayez d'ouvrir n'existe pas : {0}. "
                    + "Vérifiez votre configuration.", address));
            return serviceParameter;
        }

        /// <summary>
        /// Procède à l'ouverture d'un service à partir d'une definition de service de configuration.
        /// (Si le service est déjà ouvert, on incrémente le compteur de références)
        /// </summary>
        /// <param name="serviceParameter">Définition de service de configuration</param>
        internal void OpenService(ServiceParameter serviceParameter)
        {
            Exception returnedException;
            CustomServiceHost host;
            if (!TryOpenService(serviceParameter, out host, out returnedException))
                throw returnedException;
        }

        internal Boolean TryOpenService(ServiceParameter serviceParameter, out CustomServiceHost serviceHost, out Exception returnedException)
        {
            serviceHost = null;
            returnedException = null;
            if (!IsOpenService(serviceParameter))
            {
                // Type resolution may return null when the type cannot be found in the loaded
                // assemblies.
                serviceHost = BuildServiceHost(serviceParameter.AlmostFullName);
                if (!TryOpenServiceHost(ref serviceHost, BuildServiceHostWhenException, out returnedException))
                    return false;              

                // The host is stored only after a successful open; failed hosts are never counted.
                _serviceHostCollection.Add(serviceParameter.ImplementationType, serviceHost);

                OpenedServiceEventArgs e = new OpenedServiceEventArgs(serviceParameter);
                OnOpenedService(e);

                LogEvent(String.Format(CultureInfo.CurrentCulture, _openService, serviceHost.Description.Name));
            }
            // The counter grows on every call, including when the service was already open.
            // Example: two opens give 2, and the first CloseService leaves 1 and keeps the host.
            if (!_compteurRefService.ContainsKey(serviceParameter.ImplementationType))
                _compteurRefService.Add(serviceParameter.ImplementationType, 1);
            else
                _compteurRefService[serviceParameter.ImplementationType]++;

            foreach (ServiceEndPoint serviceEndPoint in serviceParameter.ServiceEndPointCollection.Values)
            {
                // Each endpoint reports the new count, so listeners see the same value for all
                // endpoints of one call.
                OpenedChannelEventArgs e = new OpenedChannelEventArgs(serviceEndPoint, _compteurRefService[serviceParameter.ImplementationType]);
                OnOpenedChannel(e);
            }
            return true;
        }

        /// <summary>
        /// Permet de récupérer une instance de CustomServiceHost à partir du nom de l'implémentation
        /// (basé sur le filtrage de l'environnement courant, Release ou Debug)
        /// </summary>
        /// <param name="svcFullName">Nom de l'implémentation</param>
        /// <returns>Une instance de CustomServiceHost</returns>
        private static CustomServiceHost BuildServiceHost(String svcFullName)
        {
            Type classType = GetServiceImplementationType(svcFullName);
            return new CustomServiceHost(classType);
        }

        private static Type GetServiceImplementationType(string typeName)
        {
            // Type.GetType only searches the calling assembly and mscorlib unless the name carries
            // an assembly; the fallback searches assemblies already loaded in the AppDomain.
            var type = Type.GetType(typeName);
            if (type == null)
            {
                // Dans le cas où on utiliserait autre chose que IWGetHostId() qui renvoit seulement l'assembly associé à wcf.services.config,
                // il paraît nécessaire de rechercher les assemblies autres que celui-ci.
                var assemblyName = AssemblyUtils.GetAssemblyNameFromAlmostFullName(typeName);
                if (!string.IsNullOrEmpty(assemblyName))
                {
                    // Assemblies are matched on simple name only; the first match is used.
                    var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(ass => ass.GetName().Name == assemblyName);
                    if (assembly != null)
                    {
                        var newTypeName = AssemblyUtils.ReduceAlmostFullNameToFullName(typeName);
                        type = assembly.GetType(newTypeName);
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Ferme le service associé à une definition de service de configuration
        /// </summary>
        /// <param name="serviceParameter">Definition de service de configuration</param>
        internal void InternalCloseService(ServiceParameter serviceParameter)
        {
            // A service with any persistent endpoint is never closed here, and its counter is left
            // as it is.
            foreach (var serviceEndPointKvp in serviceParameter.ServiceEndPointCollection)
            {
                if (serviceEndPointKvp.Value.Persistent)
                    return;
            }
            String serviceName = serviceParameter.ImplementationType;
            // Throws if the implementation type is not in the collection; callers reach this only
            // for open services.
            this.LogEvent(String.Format(CultureInfo.CurrentCulture, _closeService, _serviceHostCollection[serviceName].Description.Name));
            Close(_serviceHostCollection[serviceName]);
            _serviceHostCollection.Remove(serviceName);
            _compteurRefService.Remove(serviceName);

            ClosedServiceEventArgs e = new ClosedServiceEventArgs(serviceParameter);
            OnClosedService(e);
        }

        /// <summary>
        /// Permet de fermer un service à partir de son nom
        /// </summary>
        /// <param name="address">Adresse de l'adresse du endpoint</param>
        public void CloseService(String address)
        {
            ServiceParameter serviceParameter = _servicesConfiguration.FindService(address);
            if (serviceParameter != null)
                CloseService(serviceParameter);
            else 
                LogEvent(String.Format(CultureInfo.CurrentCulture, _closeServiceNotOpen, address));
        }

        /// <summary>
        /// Ferme le service associé à la définition de configuration passée en paramètre.
        /// (Si le service est déjà ouvert, on minimise le compteur de références)
        /// </summary>
        /// <param name="serviceParameter">Définition de service de configuration</param>
        /// <param name="address">Address</param>
        internal void CloseService(ServiceParameter serviceParameter, string address = null)
        {
            String implementationType = serviceParameter.ImplementationType;
            if (!_serviceHostCollection.ContainsKey(implementationType)) return;

            // The counter can go to zero or below only through this path; at zero or below the
            // service is really closed.
            _compteurRefService[implementationType]--;
            if (_compteurRefService[implementationType] <= 0)
                InternalCloseService(serviceParameter);
            else
            {
                if (address != null)
                {
                    // Throws if address is given but is not a key of the endpoint collection.
                    ClosedChannelEventArgs e = new ClosedChannelEventArgs(serviceParameter.ServiceEndPointCollection[address], _compteurRefService[implementationType]);
                    OnClosedChannel(e);
                }
                LogEvent(String.Format(CultureInfo.CurrentCulture, _closeServiceFaild, _serviceHostCollection[serviceParameter.ImplementationType].Description.Name));
            }
        }

        /// <summary>
        /// Ferme immédiatement l'hôte du service passé en paramètre.
        /// </summary>
        /// <param name="customServiceHost">Une instance de CustomServiceHost</param>
        private void Close(CustomServiceHost customServiceHost)
        {
            //Une fermeture normal de canal va attendre la fin du DoWork qui peut être long
            //ou le timeout d'envoi du service (s'il est à 1h, je vais rester ici 1h)
            //En utilisant Abort, on indique que l'on veut forcer la fermeture du canal de data
            customServiceHost.Abort();
        }

        /// <summary>
        /// Fermeture de tous les services
        /// </summary>
        private void CloseAll()
        {
            // The hosts are aborted but left in the dictionary and counters, so Dispose does not
            // reset them.
            foreach (CustomServiceHost customServiceHost in _serviceHostCollection.Values)
            {
                this.Close(customServiceHost);
            }
        }

        /// <summary>
        /// Log les événements pour le fonctionnement du service
        /// </summary>
        /// <param name="message">Message de log</param>
        /// <param name="traceLevel">Niveau de Trace</param>
        private void LogEvent(String message, TraceLevel? traceLevel = null)
        {
            if (!traceLevel.HasValue)
                traceLevel = _debugMode ? TraceLevel.Warning : TraceLevel.Info;
            LogEventArgs e = new LogEventArgs(message, DateTime.Now, traceLevel.Value);
            OnLog(e);
        }
        #region IDisposable Membres

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                this.CloseAll();
                if (this._hostServiceManager != null)
                    this._hostServiceManager.Close();
            }
        }

        #endregion
    }
}
