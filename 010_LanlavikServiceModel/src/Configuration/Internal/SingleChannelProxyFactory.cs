/*
 * Builds a proxy of the requested type over an HTTP single-channel caller with data-contract
 * serialization, sets it up once, and returns that same instance on later calls.
 */
using Lanlavik.ServiceModel.Configuration.ContractContainers.Abstractions;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Lanlavik.ServiceModel.Serialization;
using Lanlavik.ServiceModel.Security;
using System;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    class SingleChannelProxyFactory : ServiceProxyFactoryBase<SingleChannelContractsAssemblyWithProxy>
    {
        public SingleChannelProxyFactory(SingleChannelContractsAssemblyWithProxy assemblyContracts, string contractName) : base(assemblyContracts, contractName)
        {
        }

        protected override TInnerService InternalGetService<TService, TInnerService>(Type type, Lanlavik.ServiceModel.ClientContextBase context, Lanlavik.ServiceModel.ServiceProvider serviceProvider)
        {
            // The proxy is cached in a base-class field, so it keeps the context and service
            // provider from the first call.
            if (_serviceProxy == null)
            {
                // The type's constructor must accept the caller, the service provider and the
                // context, in that order.
                var obj = Activator.CreateInstance(type, new SingleChannelCaller(new HttpSingleChannelCaller(), new SingleChannelSerializerWithDataContractsSerializer(), TokensContextAccessor.Instance), serviceProvider, context);
                _serviceProxy = obj as IServiceProxyBase;
                try
                {
                    _serviceProxy.OnCreate();
                }
                catch (Exception)
                {
                    // Clearing the field when OnCreate fails lets the next call retry rather than
                    // return a half-initialized proxy.
                    _serviceProxy = null;
                    throw;
                }
            }
            // Casting through object lets the interface-typed field convert to the generic
            // parameter.
            return (TInnerService)(object)_serviceProxy;
        }
    }
}
