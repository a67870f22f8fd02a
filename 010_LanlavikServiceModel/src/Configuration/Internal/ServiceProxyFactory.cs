using System;
using Lanlavik.ServiceModel.Runtime.Proxies;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    /// <summary>
    /// Creates the WCF proxy of a contract (<c>&lt;Contract&gt;_Proxy</c>, a ServiceProxyBase&lt;T&gt;)
    /// on the endpoint of the given WCF configuration file, with the application host that opens
    /// the service on demand. One proxy per factory, reused until the service is closed.
    /// </summary>
    internal class ServiceProxyFactory<TContractAssembly> : ServiceProxyFactoryBase<TContractAssembly> where TContractAssembly : ContractsAssembly
    {
        private readonly string _wcfConfigFile;
        private readonly string _endpointName;
        private readonly ApplicationHost _applicationHost;

        public ServiceProxyFactory(TContractAssembly assemblyContracts, string wcfConfigFile, string endpointName, ApplicationHost applicationHost, string contractName)
            : base(assemblyContracts, contractName)
        {
            _wcfConfigFile = wcfConfigFile;
            _endpointName = endpointName;
            _applicationHost = applicationHost;
        }

        protected override TInnerService InternalGetService<TService, TInnerService>(Type type, ClientContextBase context, ServiceProvider serviceProvider)
        {
            if (_serviceProxy == null)
            {
                var proxy = (IServiceProxyBase)Activator.CreateInstance(type, _endpointName, _wcfConfigFile, context, serviceProvider);
                if (proxy is IWcfServiceProxyBase wcfProxy)
                {
                    wcfProxy.ApplicationHost = _applicationHost;
                }

                try
                {
                    proxy.OnCreate();
                }
                catch (Exception)
                {
                    proxy.Abort();
                    throw;
                }

                _serviceProxy = proxy;
            }

            return (TInnerService)(object)_serviceProxy;
        }
    }

    /// <summary>The factory of WCF contracts' proxies.</summary>
    internal class ServiceProxyFactory : ServiceProxyFactory<WCFContractsAssembly>
    {
        public ServiceProxyFactory(WCFContractsAssembly assemblyContracts, string wcfConfigFile, string endpointName, ApplicationHost applicationHost, string contractName)
            : base(assemblyContracts, wcfConfigFile, endpointName, applicationHost, contractName)
        {
        }
    }

    /// <summary>
    /// The factory of standard contracts' WCF proxies: the generated adapter that implements the
    /// standard contract over its WCF clone.
    /// </summary>
    internal class StandardServiceProxyFactory : ServiceProxyFactory<StandardContractsAssembly>
    {
        public StandardServiceProxyFactory(StandardContractsAssembly assemblyContracts, string wcfConfigFile, string endpointName, ApplicationHost applicationHost, string contractName)
            : base(assemblyContracts, wcfConfigFile, endpointName, applicationHost, contractName)
        {
        }

        protected override string ProxyName
        {
            get { return StandardContractsAndServicesHelper.GetWCFProxyName(_contractName); }
        }
    }

    /// <summary>An assembly of WCF contracts, with its proxy assembly loaded from disk or generated in memory.</summary>
    internal class WCFContractsAssembly : ContractsWithProxyAssembly
    {
        public WCFContractsAssembly(string assemblyPath) : base(assemblyPath)
        {
        }

        protected override System.Reflection.Assembly CreateProxyAssembly()
        {
            return ProxyAssemblyFactory.Instance.CreateProxyAssembly(AssemblyPath);
        }
    }
}
