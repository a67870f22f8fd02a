/*
 * Builds a proxy assembly by loading the contracts assembly from the given path and converting it
 * with AsProxyAssembly, using the flags false and true.
 */
using System.Reflection;
using Lanlavik.ServiceModel.Runtime.Proxies;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
	internal class ProxyAssemblyFactoryWithServiceProxyAssemblyBuilder : ProxyAssemblyFactory
	{
#pragma warning disable CA1822 // Marquer les membres comme étant static
		internal override Assembly CreateProxyAssembly(string assemblyPath)
#pragma warning restore CA1822 // Marquer les membres comme étant static
		{
			return Assembly.LoadFrom(assemblyPath)
						   .AsProxyAssembly(false, true);
		}
	}
}
