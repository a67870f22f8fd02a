/*
 * Passes every host built through this constructor to ServiceManagerIIS.AddActivatedHost once the
 * base host is constructed.
 */
using System;
using System.ServiceModel;

namespace Lanlavik.ServiceModel.Activation
{
    internal class IisServiceHost : CustomServiceHost
    {
        public IisServiceHost(Type t, Uri[] baseAddresses) : base(t, baseAddresses)
        {
            ServiceManagerIIS.AddActivatedHost(this);
        }
    }
}
