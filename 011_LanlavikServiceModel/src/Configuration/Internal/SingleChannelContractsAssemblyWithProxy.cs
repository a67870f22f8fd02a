/*
 * Applies the same logic as its base: look for a "_Proxy.dll" next to the contracts assembly,
 * otherwise generate one. Generation goes to whatever factory ProxyAssemblyFactory.Instance
 * returns.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel.Runtime.Proxies;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
	internal class SingleChannelContractsAssemblyWithProxy : ContractsWithProxyAssembly
	{
		public SingleChannelContractsAssemblyWithProxy(string assemblyPath) : base(assemblyPath)
		{
			
		}

		public override Assembly ProxyAssembly
		{
			get
			{
				// Trouver l'assembly de proxy (nom de l'assembly de contrats suivi de _Proxy)
				// La charger et la retourner
				// Sinon générer (cf méthode CreateProxyAssembly)
				if (_proxyAssembly == null)
				{
					// A failure to load the contracts assembly escapes this getter, because it
					// happens before the try block.
					var contractAssembly = Assembly.LoadFrom(AssemblyPath);
					var proxyPath =
						Path.Combine(Path.GetDirectoryName(AssemblyPath), contractAssembly.GetName().Name + "_Proxy.dll");
					
					// Whether the file is missing or fails to load, the result is the same: the
					// failure is traced, then the assembly is generated in memory. Only the trace
					// level differs.
					try
					{
						_proxyAssembly = Assembly.LoadFrom(proxyPath);
					}
					catch (FileNotFoundException e)
					{
						Lanlavik.Diagnostics.Trace.Write(e,
							string.Format(CultureInfo.InvariantCulture,
								"Assembly de proxy inexistante {0}. L'assembly sera générée en mémoire.", proxyPath), TraceLevel.Warning);
						_proxyAssembly = CreateProxyAssembly();
					}
					catch (System.Exception e)
					{
						Lanlavik.Diagnostics.Trace.Write(e,
							string.Format(CultureInfo.InvariantCulture,
								"Impossible de charger l'assembly de proxy: {0}. L'assembly sera générée en mémoire.", proxyPath), TraceLevel.Error);
						_proxyAssembly = CreateProxyAssembly();
					}
				}
				// Once the assembly is set, later reads return it without touching the disk again.
				return _proxyAssembly;
			}
		}

		/// <summary>
		/// Passes the contracts path to the shared factory instance, so the configured factory
		/// decides how the proxy assembly is built.
		/// </summary>
		protected override Assembly CreateProxyAssembly()
		{
			return ProxyAssemblyFactory.Instance.CreateProxyAssembly(AssemblyPath);
		}
	}
}
