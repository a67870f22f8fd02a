/*
 * Hands the hosting environment service hosts that all wrap one shared ServiceManagerIIS object,
 * whatever service type or constructor string was requested.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;


namespace Lanlavik.ServiceModel.Activation
{
    public class IisServiceManagerHostFactory : ServiceHostFactory
    {
        public IisServiceManagerHostFactory() : base() { }

        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            return GetServiceHost(baseAddresses);
        }

        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
           return GetServiceHost(baseAddresses);                  
        }


        private ServiceHost GetServiceHost(Uri[] baseAddresses)
        {
            // Every call returns the same object, so all hosts created here share its state.
            object serviceImplementation = ServiceManagerObjectFactory.Createinstance();
            // A plain CustomServiceHost is built here, so IisServiceHost's AddActivatedHost
            // registration does not run on this path.
            return new CustomServiceHost(serviceImplementation, baseAddresses);
        }

    }
}
