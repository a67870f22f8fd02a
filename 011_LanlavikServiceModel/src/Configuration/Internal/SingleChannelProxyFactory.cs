/*
 * Creates one proxy per factory instance and caches it. The proxy's constructor receives a
 * SingleChannelCaller built from an HTTP caller, a DataContract serializer and the token context,
 * along with the service provider and the client context.
 */
using System;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Lanlavik.ServiceModel.Serialization;
using Lanlavik.ServiceModel.Security;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
	internal class SingleChannelProxyFactory : ServiceProxyFactoryBase<SingleChannelContractsAssemblyWithProxy>
	{
		public SingleChannelProxyFactory(SingleChannelContractsAssemblyWithProxy assemblyContracts, string contractName) : base(assemblyContracts, contractName)
		{
		}

		protected override TInnerService InternalGetService<TService, TInnerService>(Type type, ClientContextBase context, ServiceProvider serviceProvider)
		{
			// Once a proxy is cached, later calls return it, and the context and provider passed
			// to those calls are not used.
			if (_serviceProxy == null)
			{
				object typeInstance = Activator.CreateInstance(type, new object[] 
				{
					new SingleChannelCaller(new HttpSingleChannelCaller(), new SingleChannelSerializerWithDataContractsSerializer(), TokensContextAccessor.Instance),
					serviceProvider,
					context
				});

				_serviceProxy = typeInstance as IServiceProxyBase;
                
				// If OnCreate throws, the cache is cleared so the next call builds a new proxy,
				// and the exception is rethrown to the caller.
				try
				{
					_serviceProxy.OnCreate();
				}
				catch (Exception)
				{
					_serviceProxy = null;
					throw;
				}
			}
			return (TInnerService)(object)_serviceProxy;
		}

	}
}
