/*
 * Keeps one factory per protocol type and turns each into the per-protocol helpers used by the
 * client configuration, the contract explorer and ConfigurationDeployment. Factories are added to
 * a static dictionary, and the static constructor calls InitializerManager.Initialize before any
 * dispatcher member runs. Each Get...List method maps every registered factory to a new helper
 * built by Activator and materializes the result with ToList.
 */
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.ServiceModel.Configuration
{
	internal static class ConfigurationDispatcher
	{
		private static readonly Dictionary<ProtocolType, ConfigurationFactoryBase> _configurationFactories =
			new Dictionary<ProtocolType, ConfigurationFactoryBase>();

		static ConfigurationDispatcher()
		{
			Lanlavik.Runtime.InitializerManager.Initialize();
		}

		internal static void RegisterConfigurationFactory(ConfigurationFactoryBase configurationFactory)
		{
			// Only the first factory for a protocol type is kept; a later one with the same type
			// is silently ignored rather than throwing.
			if (!_configurationFactories.ContainsKey(configurationFactory.ProtocolType))
			{
				_configurationFactories.Add(configurationFactory.ProtocolType, configurationFactory);
			}
		}

		internal static void InitializeClientConfiguration(StandardServiceParametersBase serviceParameters)
		{
			foreach (var configurationFactory in _configurationFactories.Values)
			{
				configurationFactory.InitializeClientConfiguration(serviceParameters);
			}
		}

		internal static IEnumerable<CustomClientConfiguration> GetCustomClientConfigurationList(ClientConfiguration clientConfiguration)
		{
			// ToList creates the instances once, so enumerating the result again does not build
			// new objects.
			return _configurationFactories.Values.Select(factory => factory.GetCustomClientConfiguration(clientConfiguration)).ToList();
		}

		internal static IEnumerable<CustomContractsAndServicesExplorer> GetCustomContractsAndServicesExplorerList(ContractsAndServicesExplorer explorer)
		{
			return
				_configurationFactories.Values.Select(factory => factory.GetCustomContractsAndServicesExplorer(explorer)).
					ToList();
		}

		internal static IEnumerable<CustomConfigurationDeployment> GetCustomConfigurationDeploymentList(ConfigurationDeployment configurationDeployment)
		{
			return _configurationFactories.Values.Select(factory => factory.GetCustomConfigurationDeployment(configurationDeployment)).ToList();
		}
	}

	internal abstract class ConfigurationFactoryBase
	{
		/// <summary>
		/// Key under which the dispatcher stores this factory, and the value passed to every helper
		/// it creates.
		/// </summary>
		protected internal abstract ProtocolType ProtocolType { get; }
		protected internal abstract void InitializeClientConfiguration(StandardServiceParametersBase serviceParameterBase);
		protected internal abstract Type CustomClientConfigurationType { get; }
		protected internal abstract Type CustomContractsAndServicesExplorerType { get; }
		protected internal abstract Type ConfigurationDeploymentType { get; }

		internal CustomClientConfiguration GetCustomClientConfiguration(ClientConfiguration clientConfiguration)
		{
			// Activator needs a constructor taking (owner, ProtocolType); the as-cast yields null
			// if the configured type does not derive from the expected base.
			return Activator.CreateInstance(CustomClientConfigurationType, clientConfiguration, ProtocolType) as CustomClientConfiguration;
		}

		internal CustomContractsAndServicesExplorer GetCustomContractsAndServicesExplorer(ContractsAndServicesExplorer explorer)
		{
			return Activator.CreateInstance(CustomContractsAndServicesExplorerType, explorer, ProtocolType) as CustomContractsAndServicesExplorer;
		}

		internal CustomConfigurationDeployment GetCustomConfigurationDeployment(ConfigurationDeployment configurationDeployment)
		{
			return Activator.CreateInstance(ConfigurationDeploymentType, configurationDeployment, ProtocolType) as CustomConfigurationDeployment;
		}
	}
}
