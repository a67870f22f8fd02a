using System.ServiceModel;

namespace Lanlavik.ServiceModel.Activation
{
    /// <summary>
    /// The service manager of a services host: opens, tests and closes the hosted services on the
    /// clients' demand, through the host's <see cref="ServiceHostManager"/>.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    internal class ServiceManager : IServiceManager
    {
        private readonly ServiceHostManager _serviceHostManager;

        public ServiceManager(ServiceHostManager serviceHostManager)
        {
            _serviceHostManager = serviceHostManager;
        }

        public void OpenService(string address)
        {
            _serviceHostManager.OpenService(address);
        }

        public void CloseService(string address)
        {
            _serviceHostManager.CloseService(address);
        }

        public bool IsOpenService(string address)
        {
            return _serviceHostManager.IsOpenService(address);
        }
    }

    /// <summary>
    /// The service manager under IIS: IIS activates each service on its first call, so every
    /// service counts as open and there is nothing to open or close.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServiceManagerIIS : IServiceManager
    {
        public void OpenService(string address)
        {
        }

        public void CloseService(string address)
        {
        }

        public bool IsOpenService(string address)
        {
            return true;
        }
    }
}
