/*
 * Client configuration for standard WCF contracts. Proxy factories are created only for standard
 * contract types, and only endpoints naming a standard contract are claimed.
 */
using System;
using System.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;

namespace Lanlavik.ServiceModel.Configuration
{
    internal class WcfStandardClientConfiguration : WcfClientConfiguration
    {
        public WcfStandardClientConfiguration(ClientConfiguration clientConfiguration, ProtocolType protocolType) : base(
            clientConfiguration, protocolType)
        {
        }

        protected override void AddNewProxyFactory(Type type, CustomContractsAndServicesExplorer explorer,
            ApplicationHost applicationHost)
        {
            var typeName = type.FullName;
            if (StandardContractsAndServicesHelper.IsStandardContract(typeName))
            {
                System.Reflection.Assembly assembly = null;
                // The first contract assembly that defines the type is used. If none does, no
                // factory is added.
                foreach (var tempAssembly in explorer.AssembliesWithContracts.Keys)
                {
                    if (tempAssembly.GetType(typeName) != null)
                    {
                        assembly = tempAssembly;
                        break;
                    }
                }

                if (assembly != null)
                {
                    var contractName = StandardContractsAndServicesHelper.GetWCFContractName(typeName, true);
                    // The endpoint is looked up by WCF contract name, so the configuration must
                    // hold an endpoint for that contract.
                    var endpointName = EndPointCollection[contractName].EndpointElement.Name;
                    // The cast relies on the explorer having wrapped this assembly as a
                    // StandardContractsAssembly, as the standard explorer does.
                    _proxyFactoryByContractType.Add(contractName,
                        new StandardServiceProxyFactory(
                            (StandardContractsAssembly) explorer.AssembliesWithContracts[assembly],
                            _wcfApplicationConfigFilePath, endpointName, applicationHost, typeName));
                }
            }
        }

        protected override bool OwnThisEndPoint(ChannelEndpointElement ep)
        {
            // Both the base endpoint check and the standard-contract name check must pass.
            return OwnThisEndPointWithoutStandardCheck(ep) &&
                   StandardContractsAndServicesHelper.IsWCFNameOfStandardContract(ep.Contract);
        }
    }
}
