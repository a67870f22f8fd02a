using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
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
    /// The service manager under IIS: IIS activates a service on a request to its .svc address and hosts it in
    /// an <see cref="IisServiceHost"/>; the service manager opens a service by such a request, and answers for
    /// and closes the hosts that IIS has activated (the next request to the address activates it again).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServiceManagerIIS : IServiceManager
    {
        private static readonly List<ServiceHostBase> _activatedHosts = new List<ServiceHostBase>();

        internal static void AddActivatedHost(ServiceHostBase serviceHost)
        {
            lock (_activatedHosts)
            {
                _activatedHosts.Add(serviceHost);
            }

            serviceHost.Closed += (sender, e) => { lock (_activatedHosts) { _activatedHosts.Remove(serviceHost); } };
        }

        public void OpenService(string address)
        {
            if (IsOpenService(address))
            {
                return;
            }

            // Whatever the service answers to a plain request, IIS has activated it by then.
            try
            {
                WebRequest.Create(address).GetResponse().Close();
            }
            catch (WebException e)
            {
                e.Response?.Close();
            }

            if (!IsOpenService(address))
            {
                throw new EndpointNotFoundException(address);
            }
        }

        public void CloseService(string address)
        {
            FindOpenHost(address)?.Abort();
        }

        public bool IsOpenService(string address)
        {
            return FindOpenHost(address) != null;
        }

        /// <summary>The opened host with an endpoint on the address's path (the client may name the server otherwise).</summary>
        private static ServiceHostBase FindOpenHost(string address)
        {
            string path = new Uri(address).AbsolutePath;
            lock (_activatedHosts)
            {
                return _activatedHosts.FirstOrDefault(serviceHost => serviceHost.State == CommunicationState.Opened
                    && serviceHost.Description.Endpoints.Any(endpoint => string.Equals(endpoint.Address.Uri.AbsolutePath, path, StringComparison.OrdinalIgnoreCase)));
            }
        }
    }
}
