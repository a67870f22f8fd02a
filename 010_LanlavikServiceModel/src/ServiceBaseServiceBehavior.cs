namespace Lanlavik.ServiceModel
{
    using System.Collections.ObjectModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    /// <summary>
    /// Gère la BehaviorExtension utilisée pour les services gérés par le serviceprovider.
    /// Ici permet de rajouter des ErrorHandler par défaut sur chaque assembly .
    /// </summary>
    internal class ServiceBaseServiceBehavior : IServiceBehavior
    {
        #region IServiceBehavior Members

        /// <summary>
        /// Permet de rajouter des bindingparameters.
        /// </summary>
        /// <param name="serviceDescription">The service description.</param>
        /// <param name="serviceHostBase">The service host base.</param>
        /// <param name="endpoints">The endpoints.</param>
        /// <param name="bindingParameters">The binding parameters.</param>
        void IServiceBehavior.AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Permet d'appliquer le comportement du dispatcher.
        /// </summary>
        /// <param name="serviceDescription">The service description.</param>
        /// <param name="serviceHostBase">The service host base.</param>
        void IServiceBehavior.ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            if (serviceHostBase != null)
            {
                // Each channel dispatcher gets its own handler, which keeps the code and trace
                // context of each of its errors.
                foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
                {
                    channelDispatcher.ErrorHandlers.Add(new ServiceBaseErrorHandler());
                }
            }
        }

        /// <summary>
        /// Permet de valider le service.
        /// </summary>
        /// <param name="serviceDescription">The service description.</param>
        /// <param name="serviceHostBase">The service host base.</param>
        void IServiceBehavior.Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        #endregion
    }
}
