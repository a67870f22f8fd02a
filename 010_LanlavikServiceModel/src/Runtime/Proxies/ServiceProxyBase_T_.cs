using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Lanlavik.Configuration;
using Lanlavik.Diagnostics;
using Lanlavik.Security;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Dispatcher;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    /// <summary>
    ///     Classe de base des objets proxys pour l'appel à des services externes
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class ServiceProxyBase<TInterface> : ProxyBase<TInterface>, IWcfServiceProxyBase where TInterface : class
    {
        /// <summary>
        ///     Activate or deactivate the keeping of proxy weak references. By default the references are kept.
        /// </summary>
        public static bool KeepProxyWeakReferences = true;

        private TInterface _channel;

        /// <summary>
        ///     Interface  "proxy" (l'objet a travers lequel nous pouvons
        ///     appeler le service distant)
        /// </summary>
        private IClientChannel InnerChannel
        {
            get
            {
                return _channel as IClientChannel;
            }
        }
        protected override TInterface InnerInterface
        {
            get { return _channel; }
        }

        /// <summary>
        ///     Serveur de l'application
        /// </summary>
        private IApplicationHost _applicationHost;


        /// <summary>
        ///     Point de communication du service
        /// </summary>
        private readonly string _endpointConfigurationName;

        /// <summary>
        ///     contexte client pour l'echange avec les services
        /// </summary>
        private readonly ClientContextBase _context;

        /// <summary>
        ///     Fournisseur de services
        /// </summary>
        private readonly ServiceProvider _serviceProvider;

        /// <summary>
        ///     Fabrique de canaux WCF du service
        /// </summary>
        private ChannelFactory<TInterface> _channelFactory = null;

        /// <summary>
        ///     Adresse WCF du service
        /// </summary>
        private string _addressService;

        private readonly IServiceEndpointsSecurityContext _serviceEndpointsSecurityContext;

        /// <summary>
        ///     Emplacement du fichier de config WCF du service
        /// </summary>
        private readonly string _wcfFileConfig;

        private bool _defaultWebProxyRemoved = false;

        private bool _hasChangedCredentials = false;

        private bool _defaultWebProxyRemovedWithSuccess = false;

        private bool _hasChangedCredentialsWithSuccess = false;

        private bool _needServiceManager = true;

        //le weakRef pour ce wrapper
        private ServiceProxyAndChannelWeakReference _weakRef;

        /// <summary>
        /// Ajoute un proxy au Cache.
        /// Ajoute via une référence faible.
        /// Supprime le proxy du cache quand il est disposé.
        /// </summary>
        /// <param name="endpointConfigurationName">Point de communication du service</param>
        /// <param name="wcfFileConfig">Emplacement du fichier de config WCF du service</param>
        /// <param name="context">Contexte client d'appel au service</param>
        /// <param name="serviceProvider">Fournisseur de services</param>
        public ServiceProxyBase(string endpointConfigurationName, string wcfFileConfig, ClientContextBase context, ServiceProvider serviceProvider)
        {
            _endpointConfigurationName = endpointConfigurationName;
            _context = context;
            _serviceProvider = serviceProvider;
            _wcfFileConfig = wcfFileConfig;
            _serviceEndpointsSecurityContext = new ServiceEndpointsSecurityContext();

            CreateChannel();
        }

        /// <summary>
        ///     Méthode appelée avant d'appeler la méthode sur le service.
        ///     Gère l'ouverture curative de la connexion
        /// </summary>
        public override void BeforeCall(string methodName)
        {
            if (CloseAfterCall && _channelFactory == null)
            {
                CreateChannel();
            }
            else if (CloseAfterCall && !(_channelFactory.State == CommunicationState.Opened))
            {
                CreateChannel();
            }
            //gestion du provider de service
            if (_serviceProvider != null)
            {
                _serviceProvider.OnBeforeCall(_channelFactory.Endpoint.Contract.Name, methodName,
                    _channelFactory.Endpoint);
            }
        }

        /// <summary>
        ///     Méthode appelée après avoir appelé la méthode sur le service.
        /// </summary>
        public override void AfterCall(string methodName)
        {
            //gestion du provider de service
            if (_serviceProvider != null)
            {
                _serviceProvider.OnAfterCall(CustomOperationContextState);
            }
            // The first successful call after a proxy or credentials change marks it as good, so a
            // later failure no longer reverts it in TraceOnExceptionSecondCall.
            if (_defaultWebProxyRemoved && !_defaultWebProxyRemovedWithSuccess)
            {
                _defaultWebProxyRemovedWithSuccess = true;
            }
            if (_hasChangedCredentials && !_hasChangedCredentialsWithSuccess)
            {
                _hasChangedCredentialsWithSuccess = true;
            }
            if (CloseAfterCall)
            {
                Close();
            }
        }

        /// <summary>
        ///     Méthode appelée en cas d'exception lors de l'appel au service. Permet d'intercepter les exceptions remontées par le
        ///     wrapper du service.
        /// </summary>
        /// <param name="ex">Exception interceptée par le proxy</param>
        /// <returns>True si le proxy gère le retry lui-meme. Sinon le code appelant doit faire le retry.</returns>
        public override bool OnExceptionCall(Exception ex)
        {
            return OnExceptionCall_version2019(ex, 0);
        }


        /// <summary>
        ///     Méthode appelée en cas d'exception lors de l'appel au service. Permet d'intercepter les exceptions remontées par le
        ///     wrapper du service.
        /// </summary>
        /// <param name="ex">Exception interceptée par le proxy</param>
        /// <param name="retryCount"></param>
        /// <returns>True si le proxy gère le retry lui-meme. Sinon le code appelant doit faire le retry.</returns>
        public override bool OnExceptionCall(Exception ex, int retryCount)
        {
            return OnExceptionCall_version2019(ex, retryCount);
        }

        /// <summary>
        /// A server-side application fault is passed to OnFaultException and never retried, unless
        /// it reports an authentication failure; those go through HandleException so the call can
        /// be retried.
        /// </summary>
        private bool OnExceptionCall_version2019(Exception ex, int retryCount)
        {
            FaultException<ApplicationFault> afex = ex as FaultException<ApplicationFault>;
            if (afex != null && (afex?.Detail?.OrigineExceptionType != typeof(LanlavikAuthenticationException).Name))
            {
                OnFaultException(ex as FaultException);
                return false;
            }

            var result = HandleException(ex, retryCount);
            if (!result)
            {
                OnExceptionSecondCall(ex);
            }
            return result;
        }

        /// <summary>
        ///     Fonction de gestion des erreurs liée au contexte du service. Dans certains cas explicites elle
        ///     peut faire un retry sur l'appel du service.
        /// </summary>
        /// <param name="ex">exception rencontrée lors de l'appel de la methode sur le service</param>
        /// <param name="retryCount">Nombre de tentatives déja effectuées</param>
        /// <returns>Si True, une nouvelle tentative d'appel au service a été emise</returns>
        public bool HandleException(Exception ex, int retryCount)
        {
            bool retryOnException = false;
            // Non-retriable exceptions return before the channel is closed and recreated, so the
            // current channel is kept as it is.
            if (!CanRetryOnException(ex))
            {
                if (!IsLogOnExceptionDisabled)
                {
                    Trace.Write(ex, "OnExceptionCall");
                }
                return false;
            }

            if (CanTraceOnExceptionCall(ex))
            {
                TraceLevel traceLevel = GetTraceLevel(ex);
                Trace.Write(ex, "OnExceptionCall", traceLevel);
                // InnerChannel is read without a null check; this assumes _channel implements
                // IClientChannel, as channels from a ChannelFactory do.
                Trace.WriteLine("ServiceProxy.State was '" + InnerChannel.State.ToString() + "' (OnExceptionCall)",
                    traceLevel);
            }

            //ajoute le contexte Serveur aux informations de contexte du service
            if (_serviceProvider != null)
            {
                retryOnException = retryOnException || _serviceProvider.OnExceptionCall(ex, retryCount);
            }

            try
            {
                // Errors from the web proxy handlers are traced and swallowed so they never
                // replace the original exception.
                retryOnException = retryOnException || TryHandleException(ex, _channelFactory.Endpoint.Address.Uri);
            }
            catch (Exception e)
            {
                Trace.Write(e, "ServiceProxyBase<T>.OnExceptionCall: Erreur sur l'appel à TryHandleFirstException.");
            }

            //gestion plus fine des exceptions
            // Mono answers a call to a closed http endpoint with a WebException (400 or 404)
            // where .NET raises EndpointNotFoundException.
            if (_applicationHost != null && !_needServiceManager &&
                (ex is EndpointNotFoundException || ex is ServerTooBusyException || ex is WebException))
            {
                try
                {
                    //try to start service
                    OpenService();
                    // ok... no need to re-open service
                    _needServiceManager = true;
                    retryOnException = true;
                }
                catch (Exception)
                {
                }
            }

            //Fermeture du channel WCF : side effect !! qui modifie l'état des variables 
            //InnerChannel.State et InnerInterface.State 
            IClientChannel channel = InnerChannel;
            // Closing a faulted channel throws, so a faulted channel is aborted instead; any
            // failure while closing also falls back to Abort so the old channel is always released
            // before CreateChannel replaces it.
            try
            {
                if (channel.State != CommunicationState.Faulted)
                {
                    channel.Close();
                }
                else
                {
                    channel.Abort();
                }
            }
            catch (Exception)
            {
                channel.Abort();
            }

            //gestion plus fine des exceptions
            if (_applicationHost != null && _needServiceManager)
            {
                try
                {
                    _applicationHost.CheckService(_addressService);
                }
                catch (Exception e2)
                {
                    Trace.Write(e2, "OnExceptionCall: CheckService");
                }
            }


            // Create a new channel
            CreateChannel();

            // The first failure (retryCount 0) is always retried; later ones only if a handler
            // asked for it and the count stays below the provider's MaxRetryCount, or the global
            // limit when there is no provider. With a limit of 3, attempts 1 and 2 may retry and
            // attempt 3 gives up.
            return retryCount == 0 || (retryOnException &&
                                       retryCount < (_serviceProvider?.MaxRetryCount ??
                                                     ServiceProvider.GlobalMaxRetryCount));

        }

        internal TraceLevel GetTraceLevel(Exception ex)
        {
            TraceLevel traceLevel = TraceLevel.Error;
            //specificite WCF si l'exception est ObjectDisposedException

            if (ex != null && ex.GetType() == typeof(ObjectDisposedException))
            {
                if (InnerChannel.State == CommunicationState.Closed)
                {
                    traceLevel = TraceLevel.Info;
                }
            }

            return traceLevel;
        }

        /// <summary>
        /// Determines whether to trace the exception.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <returns></returns>
        private bool CanTraceOnExceptionCall(Exception ex)
        {
            if (IsLogOnExceptionDisabled)
            {
                return Trace.CurrentTraceLevel == TraceLevel.Verbose;
            }

            if (ex != null && ex.GetType() == typeof(CommunicationException) &&
                ex.InnerException != null
                && (ex.InnerException.GetType() == typeof(PipeException)
                    || ex.InnerException.GetType() == typeof(SocketException)))
            {
                return Trace.CurrentTraceLevel >= TraceLevel.Info;
            }

            return true;
        }





        private bool TryHandleException(Exception ex, Uri address)
        {
            try
            {
                // gestion intégrée d'une erreur potentielle due à un problème de proxy internet.
                // le wrapper continue en cas de résolution de problème
                if (WebProxyExceptionHandler.TryHandleBadWebProxy(ex, address))
                {
                    _defaultWebProxyRemoved = true;
                    Trace.Write(
                        "OnExceptionCall: Echec d'un appel service: le proxy internet par défaut est peut être incorrect. Le proxy est désactivé pour l'application avant une seconde tentative.");
                    return true;
                }

                if (WebProxyExceptionHandler.TryHandleProxyAuthenticationRequiredError(ex))
                {
                    _hasChangedCredentials = true;
                    Trace.Write(
                        "OnExceptionCall: Echec d'un appel service: le proxy internet exige une authentification Http. Utilisation du \"DefaultCredentials\" pour l'application avant une seconde tentative.");
                    return true;
                }
            }
            catch (Exception e)
            {
                Trace.Write(e,
                    "ServiceProxyBase<T>.OnExceptionCall: Erreur sur l'appel à TryHandleFirstException.");
            }
            return false;
        }

        private static bool CanRetryOnException(Exception ex)
        {
            // Un Timeout sur un service déconnecte les autres utilisateurs sur les services => au secours :-) 
            if (ex is TimeoutException)
            {
                return
                    SetupParameters.Default.Client.RetryServiceCallOnTimeoutException.GetValueOrDefault();
            }

            return true;
        }

        private void TraceOnExceptionSecondCall(Exception ex)
        {
            if (!IsLogOnExceptionDisabled)
            {
                Trace.Write(ex, "OnExceptionSecondCall");
            }
            try
            {
                // A web proxy removal or credentials change that did not lead to a successful call
                // is reverted here, so a wrong guess is not kept for the whole application.
                if (_defaultWebProxyRemoved && !_defaultWebProxyRemovedWithSuccess)
                {
                    Trace.Write(
                        "OnExceptionSecondCall: Proxy internet désactivé sans succès. Remise en place du proxy par défaut.",
                        TraceLevel.Info);
                    WebProxyHelper.Instance.Value.RestoreDefaultWebProxy();
                    _defaultWebProxyRemoved = false;
                }
                if (_hasChangedCredentials && !_hasChangedCredentialsWithSuccess)
                {
                    WebProxyExceptionHandler.RestoreDefaultCredentialsSetting();
                    _hasChangedCredentials = false;
                }
            }
            catch (Exception e)
            {
                Trace.Write(e,
                    "ServiceProxyBase<T>.OnExceptionSecondCall: Erreur sur l'appel à TryHandleFirstException.");
            }
        }

        /// <summary>
        ///     Fonction de gestion des erreurs liée à wcf ou au proxy.
        ///     Si on récupère la nouvelle exception levée, elle lance une customexception
        ///     en fonction du type de l'exception.
        /// </summary>
        /// <param name="ex">exception rencontrée lors de l'appel de la methode sur le service</param>
        public override void OnExceptionSecondCall(Exception ex)
        {
            TraceOnExceptionSecondCall(ex);

            // Exceptions without an inner exception, or ones matching none of the cases below, are
            // not rethrown here; the caller keeps its own handling.
            if (ex.InnerException != null)
            {
                if (ex.InnerException is OutOfMemoryException)
                {
                    throw new QuotaExceededException(ex.Message, ex.InnerException);
                }

                if (ex.InnerException is QuotaExceededException)
                {
                    throw ex.InnerException;
                }

                if (ex is CommunicationException)
                {
                    if (ex.InnerException is PipeException)
                    {
                        // Pipe errors are matched on text holding both the decimal and hex forms
                        // of the native error code, so the match depends on the message wording.
                        if (ex.InnerException.Message.Contains("109") && ex.InnerException.Message.Contains("0x6d"))
                        {
                            throw new SerializationException(
                                "Serialization problem WCF Message: Check the input and return parameters",
                                ex.InnerException);
                        }

                        if (ex.InnerException.Message.Contains("232") && ex.InnerException.Message.Contains("0xe8"))
                        {
                            throw new QuotaExceededException(ex.Message, ex.InnerException);
                        }
                    }
                    //Gestion des exceptions de sur la reponse
                    //tcp source: Soit on voit l'exception d'au dessus  soit c'est celle là...

                    else if ((ex.InnerException != null && ex.InnerException is SocketException
                              && ((ex.InnerException as SocketException).ErrorCode == 10054)
                              || (ex.InnerException.InnerException != null) && (
                                      ex.InnerException.InnerException.InnerException != null) && (
                                      ex.InnerException.InnerException.InnerException is SocketException)))
                    {
                        throw new QuotaExceededException(ex.Message, ex.InnerException);
                    }
                    else if (ex.InnerException is WebException)
                    {
                        //http
                        WebException webEx = ex.InnerException as WebException;
                        if (webEx.Status == WebExceptionStatus.KeepAliveFailure
                            || (webEx.Response is HttpWebResponse
                                && ((webEx.Response as HttpWebResponse).StatusCode ==
                                    HttpStatusCode.RequestEntityTooLarge)))
                        {
                            throw new QuotaExceededException(ex.Message, ex.InnerException);
                        }
                    }
                }

            }

        }

        /// <summary>
        ///     Méthode appelée en cas d'exception interne lors de l'appel au service. Permet d'intercepter les exceptions
        ///     remontées par le serveur dans un proxy wcf.
        /// </summary>
        /// <param name="ex">la FaultException interceptée par le proxy</param>
        public override void OnFaultException(FaultException ex)
        {
            FaultException<ApplicationFault> afex = ex as FaultException<ApplicationFault>;
            //we have a serialization problem. So must be ApplicationFaulty not ApplicationFaultException. So serizalize the whole thing in a unhandled exception.
            if (afex != null)
            {
                // on enregistre l'exception interne dans la cause de l'ApplicationFault pour remonter une exceptionnel exploitable dans les traces
                // même comportement qu'avant
                string message = afex.Reason?.ToString() + " \n";
                message += FrameworkResources.Instance.GetString("Main.UniqueId", afex.Code.Name) + "\n";

                // Detail is dereferenced without a null check; a FaultException<ApplicationFault>
                // is expected to always carry its detail.
                message += "Original Exception Type : " + afex.Detail.OrigineExceptionType + "\n";
                message += "Original Exception Message :  " + afex.Detail.OrigineExceptionMessage + "\n";
                message += "Original Exception Time : " +
                           afex.Detail.OrigineDate.ToString(CultureInfo.CurrentCulture) + "\n";
                message += "Original StackTrace : " + afex.Detail.OrigineStackTrace;

                // _serviceProvider must be set here; this path has no null check, unlike
                // BeforeCall and AfterCall.
                _serviceProvider.DoUnhandledServiceException(new UnhandledServiceException(message, afex));
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
        private static string GetActionHeaderUri(ChannelFactory cf, string actionName)
        {
            OperationDescription desc = cf.Endpoint.Contract.Operations.Find(actionName);
            if (desc != null)
            {
                return desc.DeclaringContract.Namespace + desc.DeclaringContract.Name + "/" + actionName;
            }
            // An unknown operation name yields an empty string rather than null.
            return "";
        }


        /// <summary>
        ///     Crée le canal de communication
        /// </summary>
        private void CreateChannel()
        {
            // Each call builds a fresh factory and a fresh context dictionary; the behavior gets
            // the same dictionary, so AfterCall reads the state of the current channel only.
            _channelFactory = new CustomChannelFactory<TInterface>(_endpointConfigurationName, _wcfFileConfig, _serviceProvider);
            Dictionary<string, object> customOperationContextState = new Dictionary<string, object>();
            CustomOperationContextState = customOperationContextState;

            _addressService = _channelFactory.Endpoint.Address.ToString();

            // add the ClientEndpointBehavior behavior to the created endpoint
            ClientEndpointBehavior clientEndpointBehavior = new ClientEndpointBehavior(_context, customOperationContextState, _serviceProvider.AuthenticationInfosProviders, _addressService, _serviceEndpointsSecurityContext);
            _channelFactory.Endpoint.Behaviors.Add(clientEndpointBehavior);

            OnCreateChannel(_channelFactory);
            TInterface channel = _channelFactory.CreateChannel();

            if (ServiceParametersBase.Parameters.IsDebugMode)
            {
                // Retrieve the IClientChannel interface
                ICommunicationObject proxy = channel as ICommunicationObject;
                // Attach an event handler for the Faulted channel state
                if (proxy != null) proxy.Faulted += Channel_Faulted;
            }

            // add a new weak reference to Cache si on le garde dans le cache
            if (KeepProxyWeakReferences)
            {
                // si on a déjà un weakref pour ce proxy on le supprime du Cache
                if (_weakRef != null)
                {
                    ServiceProxyAndChannelWeakReference.Remove(_weakRef);
                    _weakRef = null;
                }

                _weakRef = new ServiceProxyAndChannelWeakReference
                {
                    ChannelType = typeof(TInterface),
                    ChannelFactoryWeakReference = new WeakReference<ChannelFactory>(_channelFactory),
                    ChannelWeakReference = new WeakReference(channel),
                    ProxyWeakReference = new WeakReference<IWcfServiceProxyBase>(this)
                };
                // add to ServiceProxyAndChannelWeakReference queue
                ServiceProxyAndChannelWeakReference.Add(_weakRef);
            }

            // _channel is assigned last, so InnerChannel keeps returning the previous channel
            // until the new one is fully set up.
            _channel = channel;
        }

        private void OnCreateChannel(ChannelFactory channelFactory)
        {
            _serviceProvider.OnCreateChannel(channelFactory);

            // Close-after-call is only recomputed when CloseNetTcpChannelsAfterCall is on; it then
            // applies only to buffered net.tcp endpoints.
            if (CloseNetTcpChannelsAfterCall)
            {
                CloseAfterCall = IsNetTcpEndPoint(channelFactory) && IsTransfertModeBuffered(channelFactory);
            }
        }

        private static bool IsNetTcpEndPoint(ChannelFactory channelFactory)
        {
            return channelFactory != null && channelFactory.Endpoint != null &&
                   channelFactory.Endpoint.Address != null && channelFactory.Endpoint.Address.Uri != null &&
                   channelFactory.Endpoint.Address.Uri.Scheme != null &&
                   channelFactory.Endpoint.Address.Uri.Scheme.Equals("net.tcp",
                       StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Bindings that are neither CustomBinding nor NetTcpBinding count as buffered. A
        /// CustomBinding counts as streamed if any connection-oriented transport element is not
        /// Buffered.
        /// </summary>
        private static bool IsTransfertModeBuffered(ChannelFactory channelFactory)
        {
            bool b = true;

            if (channelFactory != null && channelFactory.Endpoint !=
                null && channelFactory.Endpoint.Binding != null)
            {
                if (channelFactory.Endpoint.Binding is CustomBinding)
                {
                    CustomBinding customBinding = (CustomBinding)channelFactory.Endpoint.Binding;
                    // in case we do not find element element.TransferMode=TransferMode.Buffered
                    bool bStreamed = customBinding.Elements.Any(elt =>
                        elt is ConnectionOrientedTransportBindingElement &&
                        ((ConnectionOrientedTransportBindingElement)elt).TransferMode != TransferMode.Buffered);
                    return !bStreamed;
                }

                if (channelFactory.Endpoint.Binding is NetTcpBinding)
                {
                    return (((NetTcpBinding)channelFactory.Endpoint.Binding).TransferMode ==
                            TransferMode.Buffered);
                }
            }

            return b;
        }

        private void Channel_Faulted(object sender, EventArgs e)
        {
            string trace = String.Format(CultureInfo.InvariantCulture,
                "ServiceProxy.State became 'Faulted' for EndPoint named '{0}' on Address '{1}'.",
                _endpointConfigurationName ?? string.Empty, _addressService ?? string.Empty);
            Trace.WriteLine(trace, TraceLevel.Info);
        }

        #region IServiceProxyBase Membres

        public ClientCredentials ClientCredentials
        {
            get { return _channelFactory.Credentials; }
        }

        public ServiceEndpoint Endpoint
        {
            get { return _channelFactory.Endpoint; }
        }

        /// <summary>
        ///     Etat de la communication
        /// </summary>
        public CommunicationState State
        {
            get
            {
                //We use state of the interface if available because it is in this state that things happen.
                IClientChannel clientChannel = InnerChannel;

                if (clientChannel != null)
                    return clientChannel.State;

                if (_channelFactory != null)
                    return _channelFactory.State;

                return CommunicationState.Closed;
            }
        }

        /// <summary>
        ///     Abandonne la fabrique de canaux
        /// </summary>
        public void Abort()
        {
            _channelFactory.Abort();
        }

        /// <summary>
        ///     Ferme la fabrique de canaux
        /// </summary>
        public void Close()
        {
            // A faulted factory cannot be closed, so it is aborted, and any exception from Close
            // also falls back to Abort; Close therefore never throws on a non-null factory.
            try
            {
                if (_channelFactory.State != CommunicationState.Faulted)
                    _channelFactory.Close();
                else
                    _channelFactory.Abort();
            }
            catch (Exception)
            {
                _channelFactory.Abort();
            }
        }

        /// <summary>
        ///     Ouvre la fabrique de canaux
        /// </summary>
        public void Open()
        {
            _channelFactory.Open();
        }

        /// <summary>
        ///     Fournisseur de services
        /// </summary>
        public ServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
        }
        /// <summary>
        ///     pour l'ouverture du service
        /// </summary>
        public IApplicationHost ApplicationHost
        {
            get { return _applicationHost; }
            set { _applicationHost = value; }
        }



        #endregion

        #region IDisposable Membres

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_channel")]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     provides the object destructor
        /// </summary>
        /// <param name="disposing"></param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_channel")]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                // enlève le proxy du Cache
                if (_weakRef != null)
                {
                    ServiceProxyAndChannelWeakReference.Remove(_weakRef);
                    _weakRef = null;
                }
            }
        }
        #endregion


        /// <summary>
        ///     Opérations à réaliser dans le constructeur
        /// </summary>
        public void OnCreate()
        {
            // Only non-HTTP addresses, such as net.tcp or net.pipe, need the application host to
            // open the service; HTTP endpoints are assumed to be hosted elsewhere.
            _needServiceManager = _applicationHost != null && _addressService != null &&
                                  !_addressService.ToUpper(CultureInfo.InvariantCulture).StartsWith("HTTP",
                                      StringComparison.OrdinalIgnoreCase);

            if (_needServiceManager)
            {
                OpenService();
            }
        }


        private void OpenService()
        {
            string host = Endpoint.Address.ToString();
            _applicationHost.OpenService(host);
        }


        internal Dictionary<string, object> CustomOperationContextState;
    }

    internal class ServiceProxyAndChannelWeakReference
    {
        public Type ChannelType;
        public WeakReference<ChannelFactory> ChannelFactoryWeakReference;

        public WeakReference ChannelWeakReference;
        public WeakReference<IWcfServiceProxyBase> ProxyWeakReference;

        internal static void Add(ServiceProxyAndChannelWeakReference serviceProxyAndChannelWeakReference)
        {
            lock (ChannelsWeakReferencesLock)
            {
                _channelsWeakReferences.Add(serviceProxyAndChannelWeakReference);
            }
        }

        internal static void Remove(ServiceProxyAndChannelWeakReference serviceProxyAndChannelWeakReference)
        {
            lock (ChannelsWeakReferencesLock)
            {
                _channelsWeakReferences.Remove(serviceProxyAndChannelWeakReference);
            }
        }

        /// <summary>
        /// Closes the proxies.
        /// </summary>
        internal static void CloseAllChannels()
        {
            // Entries whose proxy was already collected are skipped; they stay in the list until
            // that proxy's Dispose or next CreateChannel removes them.
            lock (ChannelsWeakReferencesLock)
            {
                IWcfServiceProxyBase target = null;
                foreach (var serviceProxyAndChannelWeakReference in _channelsWeakReferences)
                {
                    if (serviceProxyAndChannelWeakReference.ProxyWeakReference.TryGetTarget(out target))
                    {
                        target.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Define the queue of proxy and channel weakreferenced object
        /// </summary>
        static readonly Collection<ServiceProxyAndChannelWeakReference> _channelsWeakReferences = new Collection<ServiceProxyAndChannelWeakReference>();

        /// <summary>
        /// Provides an object for reference in lock statements.
        /// </summary>
        private static readonly object ChannelsWeakReferencesLock = new object();
    }
}
