/*
 * Supplies the WCFStandard protocol's configuration parts: the standard client configuration,
 * explorer and deployment types, and client initialization through
 * WcfClientConfiguration.Initialize.
 */
using System;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime;

namespace Lanlavik.ServiceModel.Configuration
{
    internal class WcfStandardConfigurationFactory : ConfigurationFactoryBase
    {
        private static WcfStandardConfigurationFactory _instance;

        /// <summary>
        /// Created on first read. The setter can replace it, and assigning null makes the next read
        /// create a new instance.
        /// </summary>
        internal static WcfStandardConfigurationFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WcfStandardConfigurationFactory();
                }

                return _instance;
            }
            set => _instance = value;
        }

        protected internal override ProtocolType ProtocolType => ProtocolType.WCFStandard;

        protected internal override Type CustomClientConfigurationType => typeof(WcfStandardClientConfiguration);

        /// <summary>
        /// The standard explorer returns an empty list from ReadContractAssembliesFile and writes
        /// nothing in WriteContractAssembliesFile.
        /// </summary>
        protected internal override Type CustomContractsAndServicesExplorerType =>
            typeof(WcfStandardContractsAndServicesExplorer);

        protected internal override Type ConfigurationDeploymentType => typeof(WcfStandardConfigurationDeployment);

        protected internal override void InitializeClientConfiguration(
            StandardServiceParametersBase serviceParameterBase)
        {
            WcfClientConfiguration.Initialize(serviceParameterBase);
        }
    }
}
