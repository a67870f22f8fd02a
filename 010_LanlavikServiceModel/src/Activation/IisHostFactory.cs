/*
 * Factory named in the generated .svc directives; IIS calls it to build an IisServiceHost per
 * activated service.
 */
using System;
using System.ServiceModel;

namespace Lanlavik.ServiceModel.Activation
{
    public class IisHostFactory : System.ServiceModel.Activation.ServiceHostFactory
    {
        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            return new IisServiceHost(serviceType, baseAddresses);
        }
    }
}
