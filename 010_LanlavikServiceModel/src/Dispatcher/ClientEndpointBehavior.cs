using System;
using System.Collections.ObjectModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Lanlavik.ServiceModel.Security;
using Lanlavik.Security;
namespace Lanlavik.ServiceModel.Dispatcher
{
    /// <summary>
    /// Class représentant le comportement des EndPoint côté client.
    /// </summary>
    /// <remarks>
    /// Date de création : 21/02/2013
    /// Date de modification : 07/05/2013
    /// </remarks>
    internal class ClientEndpointBehavior : IEndpointBehavior, IDisposable
    {
        #region Fields

        /// <summary>
        /// These initializers are always replaced by the only constructor, so the inspectors get
        /// exactly what was passed in, null included.
        /// </summary>
        private readonly ClientContextBase _context = new ClientContextBase();
        private readonly Collection<IAuthenticationInfoProvider> _authenticationInfo = new Collection<IAuthenticationInfoProvider>();
        private readonly string _addressService;
        private readonly IServiceEndpointsSecurityContext _serviceEndpointsSecurityContext;
        private readonly System.Collections.Generic.Dictionary<string, object> _customOperationContextState;

        #endregion Fields

        #region C'TOR

        /// <summary>
        /// This method is taken into account when the proxy version of the service is instantiated.
        /// This constructor is for internal use.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="customOperationContextState"></param>
        /// <param name="authenticationInfos"></param>
        /// <param name="addressService"></param>
        /// <param name="serviceEndpointsSecurityContext"></param>
        public ClientEndpointBehavior(ClientContextBase context, System.Collections.Generic.Dictionary<string, object> customOperationContextState, Collection<IAuthenticationInfoProvider> authenticationInfos, string addressService, IServiceEndpointsSecurityContext serviceEndpointsSecurityContext)
        {
            // The dictionary reference is shared, not copied, so the inspector's reply handling
            // updates the caller's own dictionary.
            _customOperationContextState = customOperationContextState;
            _context = context;
            _authenticationInfo = authenticationInfos;
            _addressService = addressService;
            _serviceEndpointsSecurityContext = serviceEndpointsSecurityContext;
        }

        #endregion C'TOR

        #region Properties

        /// <summary>
        /// Obtient le contexte du service.
        /// </summary>
        public ClientContextBase Context
        {
            get
            {
                // The same ClientContextBase instance is handed to both inspectors below.
                return _context;
            }
        }

        /// <summary>
        /// This method is taken into account when the proxy version of the service is instantiated.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, object> CustomOperationContextState
        {
            get
            {
                return _customOperationContextState;
            }
        }

        #endregion // Properties

        #region IEndpointBehavior members

        /// <summary>
        /// This method is taken into account when the proxy version of the service is instantiated.
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="bindingParameters"></param>
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// This method is taken into account when the proxy version of the service is instantiated.
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="clientRuntime"></param>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }

            if (clientRuntime == null)
            {
                throw new ArgumentNullException("clientRuntime");
            }

            // The context inspector is added before the authentication inspector. Keep that order
            // if other steps rely on context headers being present first.
            var clientContextMessageInspector = new ClientContextMessageInspector
            {
                Context = Context,
                CustomOperationContextState = CustomOperationContextState
            };
            clientRuntime.MessageInspectors.Add(clientContextMessageInspector);

            var clientAuthentificationMessageInspector = new AuthentificationClientMessageInspector(Context,
                _authenticationInfo,
                _addressService,
                _serviceEndpointsSecurityContext);
            clientRuntime.MessageInspectors.Add(clientAuthentificationMessageInspector);
        }

        /// <summary>
        /// Client-only behavior: the dispatch hook and validation deliberately do nothing.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The behavior owns the context it was given: disposing the behavior disposes that
                // context, so the caller must not use it afterwards.
                Context.Dispose();
            }
        }

        #endregion

        #region //NOSONAR - IDisposable Members

        /// <summary>
        /// Libére les ressources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // There is no finalizer here; SuppressFinalize keeps the standard pattern for derived
            // classes.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
