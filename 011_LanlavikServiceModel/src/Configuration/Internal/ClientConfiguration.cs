/*
 * Groups one CustomClientConfiguration per protocol, obtained from ConfigurationDispatcher when
 * the object is built, and passes each call on to them in the order that sequence yields.
 * LoadConfig loads the configuration into every protocol entry before any entry loads its proxy
 * factories by reflection. FindProxyFactoryByContractType returns the first factory found and does
 * not query the entries after it. The indexer selects a single protocol entry, and the static
 * Initialize works without an instance.
 */
using Lanlavik.ServiceModel.Runtime;
using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
	internal class ClientConfiguration
	{
		private readonly IEnumerable<CustomClientConfiguration> _customClientConfigurations;

		private readonly ServiceProvider _serviceProvider = null;

		private readonly string _contractPathAssembly = string.Empty;
		private readonly bool _useConfigCache = true;
		private readonly List<IServiceProviderManagementEvents> _listServiceProviderEventInterface = null;
		private readonly string _configFilePath = string.Empty;

		 // Ce verrou est à utiliser pour les accès à la configuration SAUF ClientConfiguration.LoadConfig et Core.Provider.DEVPREMISE!!!
		internal static readonly object LoadConfigLockAppDir = new object();

		internal ClientConfiguration(string configFilePath, ServiceProvider serviceProvider, List<IServiceProviderManagementEvents> listServiceProviderEventInterface, bool useEndpointCache)
		{
			_listServiceProviderEventInterface = listServiceProviderEventInterface;
			_serviceProvider = serviceProvider;
			_useConfigCache = useEndpointCache;
			_configFilePath = configFilePath;
			// The four fields are assigned first because `this` is handed to the dispatcher, so
			// the properties already return the caller's values when it reads them.
			_customClientConfigurations = ConfigurationDispatcher.GetCustomClientConfigurationList(this);
		}

		internal ServiceProvider ServiceProvider
		{
			get
			{
				return _serviceProvider;
			}
		}

		internal bool UseConfigCache
		{
			get
			{
				return _useConfigCache;
			}
		}

		internal List<IServiceProviderManagementEvents> ListServiceProviderEventInterface
		{
			get
			{
				return _listServiceProviderEventInterface;
			}
		}

		internal string ConfigFilePath
		{
			get
			{
				return _configFilePath;
			}
		}
		

		/// <summary>
		/// Calls the delegate on each entry in turn and stops at the first one that returns false,
		/// so a delegate that always returns true reaches every entry. An exception thrown by the
		/// delegate ends the loop and propagates to the caller.
		/// </summary>
		private void InvokeForEachProtocolType(System.Func<CustomClientConfiguration, bool> forEachAction)
		{
			foreach (var customClientConfig in _customClientConfigurations)
			{
				if (!forEachAction.Invoke(customClientConfig))
				{
					break;
				}
			}
		}

		internal void LoadConfig(string clientConfiguration, ConfigurationType configurationType)
		{
			InvokeForEachProtocolType(configuration =>
			{
				configuration.LoadConfig(clientConfiguration, configurationType);
				return true;
			}
			);
			// This runs after the loop, so every protocol entry has loaded its configuration
			// before any of them builds its proxy factories.
			LoadServiceProxyFactoriesByReflexion();
		}

		private void LoadServiceProxyFactoriesByReflexion()
		{
			InvokeForEachProtocolType(customClientConfiguration =>
			{
				customClientConfiguration.LoadServiceProxyFactoriesByReflexion();
				return true;
			});
		}

		internal void UnloadCurrentConfig()
		{
			InvokeForEachProtocolType(customClientConfiguration =>
			{
				customClientConfiguration.UnloadCurrentConfig();
				return true;
			});
		}
		
		/// <summary>
		/// Returns the first non-null factory and null if no entry has one. For example, with two
		/// entries where the first finds a factory, the second is never asked.
		/// </summary>
		internal ServiceProxyFactoryBase FindProxyFactoryByContractType(System.Type contractType)
        {
            ServiceProxyFactoryBase result = null;
            InvokeForEachProtocolType(clientConfiguration =>
           {
               var proxy = clientConfiguration.FindProxyFactoryByContractType(contractType);
               if (proxy != null)
               {
                   result = proxy;
                   return false;
               }
               return true;
           });
            return result;
        }

		internal static void Initialize(Lanlavik.ServiceModel.Runtime.StandardServiceParametersBase serviceParameters)
		{
            ConfigurationDispatcher.InitializeClientConfiguration(serviceParameters);
		}

		/// <summary>
		/// Returns null when no entry has this protocol type. When several entries match, the first
		/// one wins.
		/// </summary>
		internal CustomClientConfiguration this[ProtocolType protocolType]
		{
			get
			{
				return _customClientConfigurations.FirstOrDefault(config => config.ProtocolType == protocolType);
			}
		}

		internal void CloseAllServices()
		{
			InvokeForEachProtocolType(clientConfiguration =>
			{
				clientConfiguration.CloseAllServices();
				return true;
			});
		}
	}
}
