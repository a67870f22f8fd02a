/*
 * Base type for one protocol's share of a deployment: ConfigurationDeployment builds one per
 * registered protocol, finds it by ProtocolType, and calls its client or server file creation once
 * the configuration reader has loaded.
 */
using Lanlavik.ServiceModel.Configuration.Internal;

namespace Lanlavik.ServiceModel.Configuration
{
	public abstract class CustomConfigurationDeployment
	{
		private readonly ProtocolType _protocolType;

		internal ProtocolType ProtocolType
		{
			get { return _protocolType; }
		}

		/// <summary>
		/// Keep this two-argument signature, since ConfigurationFactoryBase creates instances
		/// through Activator.CreateInstance with exactly these arguments.
		/// </summary>
		public CustomConfigurationDeployment(ConfigurationDeployment configurationDeployment, ProtocolType protocolType)
		{
			_protocolType = protocolType;
		}

		internal abstract ContractBase CreateContract(string contractName, string implementationTypeName);

		internal virtual void CreateServerConfigurationFiles(TypeHost typeHost, string pathFrameWorkConfigFile, string pathSetupConfigFile, ConfigurationReader configurationReader)
		{
		}

		internal virtual void CreateClientConfigurationFiles(string pathDestination, string pathServiceTrace, string appConfigFilePath, string pathFrameWorkConfigFile, string pathSetupConfigFile, ConfigurationReader configurationReader)
		{
		}
	}
}
