using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Lanlavik.Security;
using Lanlavik.ServiceModel.Description;
using Lanlavik.ServiceModel.Security;
namespace Lanlavik.ServiceModel.Dispatcher
{
    /// <summary>
    /// Class représentant le comportement des EndPoint côté serveur.
    /// </summary>
    /// <remarks>
    /// Date de création : 21/02/2013
    /// Date de modification : 07/05/2013
    /// </remarks>
    internal class ServerEndpointBehavior : IWsdlExportExtension, IEndpointBehavior
    {
        #region Fields

        /// <summary>
        /// Read when ApplyDispatchBehavior runs, so it has to be assigned before the endpoint is
        /// opened.
        /// </summary>
        internal IServiceEndpointsSecurityContext ServiceEndpointsSecurityContext;

        #endregion Fields

        #region /NOSONAR - IEndpointBehavior Members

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
        }

        /// <summary>
        /// Server-only behavior: the client hooks and validation do nothing.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }

            if (endpointDispatcher == null)
            {
                throw new ArgumentNullException("endpointDispatcher");
            }

            // The context inspector is added before the authentication dispatcher, so it runs
            // first on each request.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new ServerContextMessageDispatcherInspector());
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new AuthentificationServerMessageDispatcher(ServiceEndpointsSecurityContext, TokensContextAccessor.Instance));
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context)
        {
        }

        public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
        {
            // The exported WSDL always describes a BasicHttpBinding, whatever binding the endpoint
            // actually uses.
            context.Endpoint.Binding = new System.ServiceModel.BasicHttpBinding();
        }

        #endregion // IEndpointBehavior Members
    }
}
