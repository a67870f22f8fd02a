/*
 * Client configuration for the single-channel protocol. It builds a proxy factory for a contract
 * type by finding, among the single-channel explorer's contract assemblies, the one that defines
 * that type. It answers deployment questions about a contract from the client or server deployment
 * matching this configuration. ServiceLookup resolves a contract hosted by a third-party
 * application by asking that application's external service managers for their endpoints; for each
 * match it registers an address overload on the service provider and caches the address. Lookup
 * failures are traced and turned into specific exceptions.
 */
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime.Proxies;
using System;
using System.Linq;
using System.Reflection;

namespace Lanlavik.ServiceModel.Configuration
{
    internal class SingleChannelClientConfiguration
        : CustomClientConfiguration
    {
        public SingleChannelClientConfiguration(ClientConfiguration clientConfiguration, ProtocolType protocolType)
            : base(clientConfiguration, protocolType)
        {
        }

        /// <summary>
        /// Looks the contract up by full name in each contract assembly in turn and takes the first
        /// assembly that defines it; if there is no single-channel explorer or no assembly defines
        /// the type, no factory is added.
        /// </summary>
        protected override void AddNewProxyFactory(Type contractType, ContractBase contract)
        {
            string fullContractName = contractType.FullName;
            Assembly refAssemblyContainingTheContract = null;

            SingleChannelContractsAndServicesExplorer customExplorer =
                ContractsAndServicesExplorer.Instance[ProtocolType.SingleChannel] as SingleChannelContractsAndServicesExplorer;

            if (customExplorer != null)
            {
                var keys = customExplorer.AssembliesWithContracts.Keys;

                foreach (Assembly assembly in keys)
                {
                    if (assembly.GetType(fullContractName) != null)
                    {
                        refAssemblyContainingTheContract = assembly;
                        break;
                    }
                }
            }
            if (refAssemblyContainingTheContract != null)
            {
                // The value stored for that assembly is cast directly, so any type other than
                // SingleChannelContractsAssemblyWithProxy would throw InvalidCastException.
                _proxyFactoryByContractType.Add(fullContractName,
                    new SingleChannelProxyFactory((SingleChannelContractsAssemblyWithProxy)customExplorer.AssembliesWithContracts[refAssemblyContainingTheContract],
                    fullContractName));
            }
        }

        /// <summary>
        /// Returns null when no deployment group lists the contract, because the fallback is
        /// default(string).
        /// </summary>
        protected override string GetThirdPartyApplication(string contractName)
        {
            return FindOnDeploymentGroup(deploymentGroup => deploymentGroup.ApplicationName, contractName);
        }

        protected override bool NeedApplicationDirectoryToFindContract(string contractName)
        {
            // Falls back to false when the contract is not found in any deployment group.
            return FindOnDeploymentGroup(deploymentGroup => deploymentGroup.RequestAppDirectory, contractName, false);
        }

        /// <summary>
        /// Returns the selector applied to the first deployment group whose service groups declare
        /// the contract. The client deployment matching _configurationType and _clientConfiguration
        /// is tried first. Server consume groups are searched only when no such client deployment
        /// exists, so a client deployment without the contract yields the fallback without trying
        /// the server side. An empty contract name also returns the fallback.
        /// </summary>
        protected T FindOnDeploymentGroup<T>(Func<DeploymentGroup, T> function, string typeContractName, T fallbackValue = default)
        {
            if (!string.IsNullOrEmpty(typeContractName))
            {
                var deployment = ConfigurationDeployment.Instance.ClientDeploymentCollection.FirstOrDefault(cc => cc.ConfigurationType == _configurationType && cc.Name == _clientConfiguration);
                if (deployment != null)
                {
                    var deploymentGroup = deployment.DeploymentGroupCollection.Values.FirstOrDefault(dg => dg.ServiceGroupCollection.Values.Any(sg => sg.ContractCollection.ContainsKey(typeContractName)));
                    if (deploymentGroup != null)
                    {
                        return function.Invoke(deploymentGroup);
                    }
                }
                else
                {
                    var serverDeployment = ConfigurationDeployment.Instance.ServerDeploymentCollection.FirstOrDefault(sd => sd.ConfigurationType == _configurationType && sd.Name == _clientConfiguration);
                    if (serverDeployment != null)
                    {
                        var deploymentGroup = serverDeployment.ConsumeGroupCollection.Values.FirstOrDefault(dg => dg.ServiceGroupCollection.Values.Any(sg => sg.ContractCollection.ContainsKey(typeContractName)));
                        if (deploymentGroup != null)
                        {
                            return function.Invoke(deploymentGroup);
                        }
                    }
                }
            }

            return fallbackValue;
        }

        protected override void ServiceLookup(string contractName, string targetApplicationName, Lanlavik.Progiciel.ServiceModel.ExternalContextV1 context)
        {
            IExternalServiceManagerV1 externalServiceManagerForThisApplication;
            try
            {
                // A ContractNotExistException from this call is traced and rethrown as
                // ExternalCommunicationException, which wraps the original.
                externalServiceManagerForThisApplication = GetExternalServiceManagerForThisApplication();
            }
            catch (ContractNotExistException ex)
            {
                string message = FrameworkResources.Instance.GetString("Errors.ExtComNonConfiguredContract", typeof(IExternalServiceManagerV1).Name);

                Diagnostics.Trace.Write(ex, message, Diagnostics.TraceLevel.Error);

                throw new ExternalCommunicationException(message, ex);
            }
            // Asks the local manager for the addresses of the target application's external
            // service managers for this configuration type.
            Data.SimpleBusinessResult<System.Collections.ObjectModel.Collection<string>> configuredSMAE = externalServiceManagerForThisApplication.GetAddressesOfTheThirdPartyApplication(targetApplicationName, _configurationType);
            if (!configuredSMAE.IsSuccess)
            {
                string msg = FrameworkResources.Instance.GetString("Errors.ExtComExternalAppCommunicationError", configuredSMAE.ErrorId.ToString(System.Globalization.CultureInfo.InvariantCulture), configuredSMAE.ErrorMessage);
                Diagnostics.Trace.WriteLine(contractName + " : Communication Fail : " + msg, Diagnostics.TraceLevel.Error);
                throw new ExternalCommunicationException(msg);
            }
            var configuredSMAEValues = configuredSMAE.Value;
            // Having no address at all is reported before any remote call is made.
            if (configuredSMAEValues == null || !configuredSMAEValues.Any())
            {
                Diagnostics.Trace.WriteLine(contractName + " : No address found for external application : " + targetApplicationName + " - " + _configurationType.ToString(), Diagnostics.TraceLevel.Error);
                throw new NoExternalApplicationFoundException(FrameworkResources.Instance.GetString("Errors.ExtComNoExternalAppFound", targetApplicationName, _configurationType));
            }

            // These flags accumulate over all addresses and decide which exception, if any, is
            // thrown after the loop.
            bool oneAppValid = false;
            bool oneAppAcceptContract = false;
            bool callExternalServiceManagerSuccess = false;
            bool oneAppCallItSuccess = false;
            //On teste l'acces à chaque external manager
            foreach (string addressExternalServiceManager in configuredSMAEValues)
            {
                // Each address gets its own service provider, pointed at that manager through an
                // address overload and disposed after the call.
                using (ServiceProvider serviceProvider = GetExternalServiceManagerServiceProvider(addressExternalServiceManager))
                {
                    // The variable is reused for the remote manager, because the local one is no
                    // longer needed.
                    externalServiceManagerForThisApplication = serviceProvider.GetService<IExternalServiceManagerV1>();
                    try
                    {
                        Data.SimpleBusinessResult<System.Collections.ObjectModel.Collection<ExternalServiceEndPointV1>> result = externalServiceManagerForThisApplication.GetExternalEndPointList(context);
                        // Set as soon as a call returns, even with an error result, so an address
                        // that answers with a failure still counts as responding.
                        callExternalServiceManagerSuccess = true;
                        if (result.IsSuccess)
                        {
                            oneAppValid = true;
                            // Neither the endpoints nor the addresses stop at the first match, so
                            // several matching endpoints each register an overload and add a cache
                            // entry.
                            foreach (ExternalServiceEndPointV1 externalServiceEndPoint in result.Value)
                            {
                                string wcfContractName = StandardContractsAndServicesHelper.GetContractNameFromWCFContract(externalServiceEndPoint.ContractName);
                                // Endpoint contract names are normalized by
                                // GetContractNameFromWCFContract and compared case-sensitively
                                // with contractName.
                                if (string.Equals(contractName, wcfContractName, StringComparison.Ordinal))
                                {
                                    oneAppAcceptContract = true;
                                    IServiceProviderManagementEvents singleChannelOverloadContractAddress =
                                        new SingleChannelOverloadContractAddress(contractName, externalServiceEndPoint.Address);
                                    _serviceProvider.RegisterManagementEvents(singleChannelOverloadContractAddress);
                                    oneAppCallItSuccess = true;

                                    _resolvedAddressCache.Add(contractName, targetApplicationName, _configurationType, context, externalServiceEndPoint.Address);
                                }
                            }
                        }
                        else
                        {
                            // A failed result leaves only a debug trace, and the loop moves on to
                            // the next address.
                            if (Runtime.ServiceParametersBase.Parameters.IsDebugMode)
                            {
                                Diagnostics.Trace.WriteLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, @"L'application tierce ne décrit pas de EndPoints externes pour le contexte courant (service IExternalServiceManagerV1.GetExternalEndPointList) (Address : '{0}' - Code : '{1}' - Error : '{2}') (contexte : DomainId='{3}' - DataSetLabel='{4}')",
                                                                    addressExternalServiceManager,
                                                                    result.ErrorId.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                                                    result.ErrorMessage,
                                                                    context.DomainId,
                                                                    context.DataSetLabel ?? string.Empty),
                                                            Diagnostics.TraceLevel.Debug);
                            }
                        }
                    }
                    catch (UnreachableServerException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // UnreachableServerException is swallowed so the next address is tried,
                        // but any other exception is traced at debug level and rethrown, which
                        // ends the lookup.
                        Diagnostics.Trace.Write(ex, $"Exception raised calling service on address: '{addressExternalServiceManager}'.", Diagnostics.TraceLevel.Debug);
                        throw;
                    }
                }
            }
            // The checks run in order and the first that applies wins. Example: with two
            // addresses, the first unreachable and the second answering successfully without the
            // contract, callExternalServiceManagerSuccess and oneAppValid are true but
            // oneAppCallItSuccess is false, so ExternalCommunicationException is thrown. If every
            // address is unreachable, NoExternalApplicationRespondingException is thrown.
            if (!callExternalServiceManagerSuccess)
            {
                string msg = FrameworkResources.Instance.GetString("Errors.ExtComNoExternalAppResponding");
                Diagnostics.Trace.WriteLine(contractName + " : Communication Fail : " + msg, Diagnostics.TraceLevel.Error);
                throw new NoExternalApplicationRespondingException(msg);
            }
            else if (!oneAppValid)
            {
                string msg = FrameworkResources.Instance.GetString("Errors.ExtComNoExternalAppFoundForCurrentDomain");
                Diagnostics.Trace.WriteLine(contractName + " : Communication Fail : " + msg, Diagnostics.TraceLevel.Error);
                throw new NoExternalApplicationAcceptingCurrentContextException(msg);
            }
            else if (!oneAppCallItSuccess)
            {
                string msg = FrameworkResources.Instance.GetString("Errors.ExtComNoExternalAppFoundForRequestedContract", contractName);
                Diagnostics.Trace.WriteLine(contractName + " : Communication Fail : " + msg, Diagnostics.TraceLevel.Error);
                throw new ExternalCommunicationException(msg);
            }
        }

        /// <summary>
        /// Builds a provider with the same client configuration, configuration type and client
        /// context as _serviceProvider, with its IExternalServiceManagerV1 address overloaded
        /// before the default configuration is loaded; the caller owns and disposes it.
        /// </summary>
        private ServiceProvider GetExternalServiceManagerServiceProvider(string addressExternalServiceManager)
        {
            var serviceProvider = new ServiceProvider(_serviceProvider.CurrentClientConfiguration, _serviceProvider.CurrentConfigurationType, _serviceProvider.ClientContext);
            IServiceProviderManagementEvents singleChannelExternalServiceManagerOverloadAddress =
                new SingleChannelExternalServiceManagerOverloadAddress(addressExternalServiceManager);
            serviceProvider.RegisterManagementEvents(singleChannelExternalServiceManagerOverloadAddress);
            serviceProvider.LoadDefaultConfig();

            return serviceProvider;
        }

        /// <summary>
        /// On the server side the manager comes from the current service provider; on any other
        /// side a new ExternalServiceManagerV1 is created directly.
        /// </summary>
        private IExternalServiceManagerV1 GetExternalServiceManagerForThisApplication()
        {
            if (Runtime.ServiceParametersBase.Parameters.Side == Side.Server)
            {
                return _serviceProvider.GetService<IExternalServiceManagerV1>();
            }
            else
            {
                return new ExternalServiceManagerV1();
            }
        }
    }
}
