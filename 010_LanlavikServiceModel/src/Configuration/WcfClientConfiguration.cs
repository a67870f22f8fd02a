/*
 * Turns the client section of a WCF application config file into the endpoint, deployment-group
 * and proxy-factory state that the base client configuration uses to resolve contracts. LoadConfig
 * reads the endpoints, groups them by deployment group, lets registered handlers rewrite them,
 * refreshes runtime addresses and builds one service-manager endpoint per base address.
 * LoadServiceProxyFactoriesByReflexion then pairs each reflected contract type with its owned
 * endpoint and creates a proxy factory. ServiceLookup asks external service managers at runtime
 * for a third-party application's addresses and rewrites matching endpoints. The static Initialize
 * must run before construction when the client config file is not split.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Text;


using Lanlavik.Data;
using Lanlavik.Diagnostics;
using Lanlavik.Progiciel.ServiceModel;
using Lanlavik.ServiceModel.ApplicationDirectory;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Trace = Lanlavik.Diagnostics.Trace;
using TraceLevel = Lanlavik.Diagnostics.TraceLevel;

namespace Lanlavik.ServiceModel.Configuration
{
    /// <summary>
    ///  Cette classe représente l'application wcf client ( validator, report, batch)
    ///  La mise en cache de la section est responsabilité du provider framework.
    /// </summary>
    internal class WcfClientConfiguration : Lanlavik.ServiceModel.Configuration.Internal.CustomClientConfiguration
    {
        #region Champs

        /// <summary>
        /// Name of the section read from the serviceModel section group in
        /// GetClientSectionFromConfigurationFile; it is the standard WCF client endpoints section.
        /// </summary>
        private const string _sectionServiceClient = "client";

        // Variables use when Use cache
        private ClientSection _localClientSection;

        /// <summary>
        /// Path of the config file all endpoints come from; it is also handed to every
        /// ServiceProxyFactory and ApplicationHost so they read the same file.
        /// </summary>
        protected readonly string _wcfApplicationConfigFilePath;

        // setupClient ou setupHost
        private ServiceModelSectionGroup _localServiceModelConfigSectionGroup;

        /// <summary>
        /// The initializer is always overwritten by the constructor; when true, sections come from
        /// ClientConfigurationSectionCache keyed by file path instead of being opened here.
        /// </summary>
        private readonly bool _useConfigCache = true;        

        /// key = BaseAdress 
        /// value = EndPointElement associé au ServiceManager
        private readonly Dictionary<string, ChannelEndpointElement> _hostManagerCollection = new Dictionary<string, ChannelEndpointElement>();
        /// <summary>
        /// Same service-manager endpoints as _hostManagerCollection but keyed by their generated
        /// name; both dictionaries are cleared and refilled together in
        /// CreateServiceManagerEndPoints.
        /// </summary>
        private readonly Dictionary<string, ChannelEndpointElement> _hostManagerByNameCollection = new Dictionary<string, ChannelEndpointElement>();

        /// <summary>
        /// Handlers given by the client configuration; only those that also implement
        /// IServiceProviderManagementWcfEvents are called, in DynamicOverloadEndpoints.
        /// </summary>
        private readonly List<IServiceProviderManagementEvents> _listServiceProviderEventInterface = null;
        
        /// <summary>
        /// One ApplicationHost per service-manager endpoint name, shared by all contracts on that
        /// base address and closed in UnloadCurrentConfig.
        /// </summary>
        private readonly Dictionary<string, ApplicationHost> _applicationHostCollection = new Dictionary<string, ApplicationHost>();
        /// <summary>
        /// Endpoints this instance owns, keyed by contract name; a second owned endpoint with the
        /// same contract makes Dictionary.Add throw during loading.
        /// </summary>
        private readonly Dictionary<string, CustomChannelEndpointElement> _endPointCollection = new Dictionary<string, CustomChannelEndpointElement>();
        /// <summary>
        /// Deployment groups that contain at least one owned endpoint, rebuilt on each
        /// LoadDeploymentGroups call.
        /// </summary>
        private readonly Dictionary<string, DeploymentGroupConfig> _deploymentGroupConfigs = new Dictionary<string, DeploymentGroupConfig>();

        /// <summary>
        /// Shared by every instance and set only by Initialize; while it is empty,
        /// BuildWcfApplicationConfigFilePath throws unless the client config is split per client.
        /// </summary>
        private static string _defaultWcfApplicationConfigFilePath = string.Empty;

        #endregion

        #region Constructeurs

        /// <summary>
        /// Reads the cache flag, the event handlers and the config file path once; an explicit
        /// ConfigFilePath wins over the computed one.
        /// </summary>
        public WcfClientConfiguration(ClientConfiguration clientConfiguration, ProtocolType protocolType)
            : base(clientConfiguration, protocolType)
        {
            _useConfigCache = clientConfiguration.UseConfigCache;
            _listServiceProviderEventInterface = clientConfiguration.ListServiceProviderEventInterface;

            if (clientConfiguration.ConfigFilePath.IsNullOrEmpty())
            {
                // The computed path depends on _serviceProvider from the base constructor, which
                // has already run at this point.
                _wcfApplicationConfigFilePath = this.BuildWcfApplicationConfigFilePath();
            }
            else
            {
                _wcfApplicationConfigFilePath = clientConfiguration.ConfigFilePath;
            }
        }

        #endregion

        #region Propriétés

        // Liste des endPoint du ProviderManager connus (en fonction de l'adresse)
        // Dans certain cas on peux utiliser le ExternalProviderManager.
        internal Dictionary<string, ChannelEndpointElement> HostManagerByNameCollection
        {
            get
            {
                return _hostManagerByNameCollection;
            }
        }

        // Liste des endPointElement de type CustomChannelEndPoint.
        internal Dictionary<string, CustomChannelEndpointElement> EndPointCollection
        {
            get
            {
                return _endPointCollection;
            }
        }

        // Liste des éléments bindingConfiguration identifiables à l'aide de leur nom.
        internal static Dictionary<string, BindingConfiguration> BindingConfigurationCollection { get; private set; }

        /// <summary>
        /// In non-cache mode the group is only set by LoadEndPointsFromConfig, so before the first
        /// LoadConfig this returns null.
        /// </summary>
        internal ServiceModelSectionGroup ServiceModelConfigSectionGroup
        {
            get
            {
                if (_useConfigCache)
                {
                    var serviceModelConfigSectionGroup = ClientConfigurationSectionCache.GetServiceModelSectionGroup(_wcfApplicationConfigFilePath);
                    return serviceModelConfigSectionGroup;
                }
                else
                {
                    return _localServiceModelConfigSectionGroup;
                }
            }
        }

        internal Dictionary<string, DeploymentGroupConfig> DeploymentGroupConfigs
        {
            get
            {
                return _deploymentGroupConfigs;
            }
        }
        #endregion

        #region Méthodes

        /// <summary>
        /// The order matters: groups must exist before handlers can overload them, addresses are
        /// refreshed after handlers run, and service-manager endpoints are built last from the
        /// final addresses.
        /// </summary>
        protected override internal void LoadConfig(String clientConfiguration, ConfigurationType configurationType)
        {
            base.LoadConfig(clientConfiguration, configurationType);
            // Charge dans la propriétée allDeploymentGroupConfigs tous les groupes de déploiements + les endpoint associés.
            LoadDeploymentGroupsFromConfig();
            // Les méthodes ClientConfigurationConfigLoading des overloads sont appelées ici.
            DynamicOverloadEndpoints();
            // pour les messagingEndpointElement : mise à jour des adresse des endPointelement en fonction de la port défini au runtime dans programme manager c#.
            UpdateEndPointElementsAddresses();
            // On crée un pseudo EndPointElement pour chaque serviceManager configuré.
            CreateServiceManagerEndPoints();
        }

        /// <summary>
        /// Rebuilds the service-manager endpoints from scratch, so reloading never leaves entries
        /// for base addresses that are gone.
        /// </summary>
        private void CreateServiceManagerEndPoints()
        {
            _hostManagerCollection.Clear();
            _hostManagerByNameCollection.Clear();

            foreach (CustomChannelEndpointElement endPoint in _endPointCollection.Values)
            {
                AppendServiceManagerEndPoint(endPoint.EndpointElement);
            }
        }

        /// <summary>
        /// The service manager inherits the endpoint's binding and behavior names with the
        /// ServiceManager suffix, so for behavior "B" it uses "B" + ServiceManager; those
        /// configurations must exist in the file.
        /// </summary>
        private void AppendServiceManagerEndPoint(ChannelEndpointElement endPointElement)
        {
            var baseAddress = ConfigHelper.ConvertAddressToBaseAddress(endPointElement.Address.ToString());
            AppendServiceManagerEndPoint(
                baseAddress,
                endPointElement.BehaviorConfiguration + ConstClass.ServiceManager,
                endPointElement.BindingConfiguration + ConstClass.ServiceManager,
                endPointElement.Binding);
        }


        /// <summary>
        /// The first endpoint seen for a base address decides the manager's binding and behavior;
        /// later endpoints on the same base address are ignored.
        /// </summary>
        private void AppendServiceManagerEndPoint(String baseAddress, string behaviorConfiguration, string bindingConfiguration, String binding)
        {
            if (!_hostManagerCollection.ContainsKey(baseAddress))
            {
                var endPointSmgr = CreateServiceManager(baseAddress, behaviorConfiguration, bindingConfiguration, binding);

                _hostManagerCollection.Add(baseAddress, endPointSmgr);
                // The name carries a fresh Guid, so this Add cannot collide even across reloads.
                _hostManagerByNameCollection.Add(endPointSmgr.Name, endPointSmgr);
            }
        }

        private static ChannelEndpointElement CreateServiceManager(
            String baseAddress,
            String behaviorConfiguration,
            string bindingConfiguration,
            String binding)
        {
            var endPointElement = new ChannelEndpointElement();

            // For base address A the result is A/ServiceManager/ServiceManagerContract.svc using
            // the two constants; new Uri throws if A is not an absolute URI.
            var address = baseAddress + "/" + ConstClass.ServiceManager + "/" + ConstClass.ServiceManagerContract + ".svc";

            endPointElement.Address = new Uri(address);
            endPointElement.BehaviorConfiguration = behaviorConfiguration;
            endPointElement.Binding = binding;
            endPointElement.BindingConfiguration = bindingConfiguration;
            endPointElement.Contract = ConstClass.ServiceManagerContract;
            // The Guid suffix makes each synthesised endpoint name unique, which the by-name
            // dictionary relies on.
            endPointElement.Name = ConstClass.ServiceManagerContract + "-" + Guid.NewGuid().ToString();

            return endPointElement;
        }
 
        /// <summary>
        /// Works in two passes: the first groups every endpoint in the file so the global
        /// parameters see all deployment groups, the second keeps only owned endpoints in
        /// LoadDeploymentGroups.
        /// </summary>
        private void LoadDeploymentGroupsFromConfig()
        {
            var deploymentGroupsConfig = new Dictionary<string, DeploymentGroupConfig>();
            var allEndPointsConfig = new List<CustomChannelEndpointElement>();

            // Chargement de la configuration wcf.
            var allEndPointFromConfig = LoadEndPointsFromConfig();

            // On parcourt chaque endpoint défini dans le fichier de configuration.
            foreach (var endPointElement in allEndPointFromConfig)
            {
                // Chaque endPointElement est encpasulé dans un CustomChannelEndpointElement qui apporte 
                // des informations complémentaires à ServiceModel (ex : groupe de déploiement, paramètres « requestAppDirectory » .)
                var customEndPointElement = new CustomChannelEndpointElement(endPointElement);
                // On teste s'il existe déjà un groupe de déploiement pour cet endpoint.
                if (!deploymentGroupsConfig.ContainsKey(customEndPointElement.DeploymentGroupName))
                {
                    // Si aucun groupe de déploiement n'as été créé pour cet endpoint on le crée.
                    var deploymentGroupConfig = customEndPointElement.BuildDelpoymentGroupConfig();
                    // Keyed by the group's Name while the lookups below use DeploymentGroupName,
                    // so the built config must carry that same name.
                    deploymentGroupsConfig.Add(deploymentGroupConfig.Name, deploymentGroupConfig);
                }
                // On associe au groupe de déploiement l'endpoint encpasulé dans le wrapper CustomEndPointElement.
                deploymentGroupsConfig[customEndPointElement.DeploymentGroupName].AddCustomEndpointElement(customEndPointElement);
                customEndPointElement.DeploymentGroupConfig = deploymentGroupsConfig[customEndPointElement.DeploymentGroupName];

                // On sauvegarde endpoint encpasulé dans le wrapper CustomEndPointElement dans allEndPointsConfig pour la suite
                allEndPointsConfig.Add(customEndPointElement);
            }

            // Runs before addresses are refreshed, so the global parameters can change group
            // settings that the refresh then uses.
            ServiceParametersBase.Parameters.ClientConfigurationConfigLoading(deploymentGroupsConfig.Values);

            // mise à jour des adresse des endPointelement en fonction de la port défini au runtime dans programme manager c#.
            UpdateEndPointElementsAddresses(deploymentGroupsConfig);

          
            LoadDeploymentGroups(allEndPointsConfig);
        }

        /// <summary>
        /// Only endpoints passing OwnThisEndPoint enter _endPointCollection; other endpoints of the
        /// file stay out of every later lookup.
        /// </summary>
        private void LoadDeploymentGroups(List<CustomChannelEndpointElement> allEndPoints)
        {
            _deploymentGroupConfigs.Clear();
            _endPointCollection.Clear();

            foreach (var endPoint in allEndPoints.Where(ep => this.OwnThisEndPoint(ep.EndpointElement)))
            {
                // On teste s'il existe déjà un groupe de déploiement pour cet endpoint.
                if (!_deploymentGroupConfigs.ContainsKey(endPoint.DeploymentGroupName))
                {
                    // Si aucun groupe de déploiement n'as été créé pour cet endpoint on le crée.
                    var deploymentGroupConfig = endPoint.BuildDelpoymentGroupConfig();
                    // The machine address is taken from the first owned endpoint of each group;
                    // later endpoints of the group do not change it.
                    deploymentGroupConfig.MachineAddress = endPoint.ExtractMachineAddress();
                    _deploymentGroupConfigs.Add(deploymentGroupConfig.Name, deploymentGroupConfig);
                }

                // On associe au groupe de déploiement l'endpoint encpasulé dans le wrapper CustomEndPointElement.
                _deploymentGroupConfigs[endPoint.DeploymentGroupName].AddCustomEndpointElement(endPoint);
                endPoint.DeploymentGroupConfig = _deploymentGroupConfigs[endPoint.DeploymentGroupName];

                // On sauvegarde endpoint encpasulé dans le wrapper CustomEndPointElement dans _endPointCollection pour la suite
                _endPointCollection.Add(endPoint.EndpointElement.Contract, endPoint);
            }
        }

        /// <summary>
        /// Virtual so derived configurations can widen ownership; here standard contracts are
        /// excluded even when the name prefix matches.
        /// </summary>
        protected virtual bool OwnThisEndPoint(ChannelEndpointElement ep)
        {
            return this.OwnThisEndPointWithoutStandardCheck(ep) && !StandardContractsAndServicesHelper.IsWCFNameOfStandardContract(ep.Contract);
        }

        protected bool OwnThisEndPointWithoutStandardCheck(ChannelEndpointElement ep)
        {
            // Joining with a trailing empty string yields a prefix ending in "_": for
            // configuration type "X" and client "Y" it is "X_Y_", so "x_y_Orders" matches (case is
            // ignored) but "X_YZ_Orders" does not.
            var clientIdentification = string.Join("_", this._configurationType.ToString(), _clientConfiguration, string.Empty);
            return ep != null && !string.IsNullOrEmpty(ep.Name) && ep.Name.StartsWith(clientIdentification, StringComparison.OrdinalIgnoreCase);
        }

        ///<summary>
        /// retourne la liste des endPoint qui sont du type Wcf
        /// Le reste des endPoint sera géré par le DCO au runtime en s'informant directement dans le Referentiel
        /// </summary>
        private IEnumerable<ChannelEndpointElement> LoadEndPointsFromConfig()
        {
            // Both branches fill _localClientSection, which the loop below reads; only the
            // non-cache branch also fills the local section group.
            if (_useConfigCache)
            {
                var clientSection = ClientConfigurationSectionCache.GetClientSection(_wcfApplicationConfigFilePath);
                _localClientSection = clientSection;
            }
            else
            {
                GetClientSectionFromConfigurationFile(_wcfApplicationConfigFilePath, out _localServiceModelConfigSectionGroup, out _localClientSection);
            }

            var endPointsConfig = _localClientSection.Endpoints;
            var allEndPointFromConfig = new List<ChannelEndpointElement>();

            // Chargement des WcfEndPointElement
            foreach (ChannelEndpointElement endPointElement in endPointsConfig)
            {
                // Each element is copied into a new ChannelEndpointElement so later address
                // rewrites and overloads do not change the section held by the cache.
                var endPointCloned = new ChannelEndpointElement();

                endPointCloned.Name = endPointElement.Name;
                endPointCloned.Address = endPointElement.Address;
                endPointCloned.BehaviorConfiguration = endPointElement.BehaviorConfiguration;
                endPointCloned.Binding = endPointElement.Binding;
                endPointCloned.BindingConfiguration = endPointElement.BindingConfiguration;
                endPointCloned.Contract = endPointElement.Contract;
                // Headers are assigned as the existing value rather than rebuilt element by
                // element.
                endPointCloned.Headers.Headers = endPointElement.Headers.Headers;

                allEndPointFromConfig.Add(endPointCloned);
            }

            return allEndPointFromConfig; 
        }

        /// <summary>
        /// Met a jour les addresses des messagerie endpoint Element en fonction des port utilisé au runnig par les applications.
        /// Les adresses sont définies dans les fichiers de configuration mais le port aléatoire et généré en C#
        /// </summary>
        private void UpdateEndPointElementsAddresses()
        {
            // Applies to owned groups only; the static overload below is also used on the full
            // group set during loading.
            UpdateEndPointElementsAddresses(_deploymentGroupConfigs);
        }

        private static void UpdateEndPointElementsAddresses(Dictionary<string, DeploymentGroupConfig> deploymentGroups)
        {
            foreach (var deploymentGroup in deploymentGroups)
            {
                deploymentGroup.Value.UpdateEndPointElementsAddresses();
            }
        }

        /// <summary>
        /// Called from the constructor; with split files each client and configuration type gets
        /// its own file, otherwise all instances share the default set by Initialize.
        /// </summary>
        private string BuildWcfApplicationConfigFilePath()
        {
            if (WcfConfigurationDeployment.SplitClientConfigFile)
            {
                return WcfConfiguration.BuildClientSpecificWcfApplicationConfigFilePath(WcfConfigurationDeployment.WcfClientParamsDirectory, _serviceProvider.CurrentClientConfiguration, _serviceProvider.CurrentConfigurationType);
            }
            else
            {
                if (string.IsNullOrEmpty(_defaultWcfApplicationConfigFilePath))
                {
                    // Reached when Initialize never ran or set nothing, since the static path is
                    // still empty.
                    throw new InitializeServiceProviderException("You must first call the method ServiceProvider.Initialize");
                }

                return _defaultWcfApplicationConfigFilePath;
            }
        }

        /// <summary>
        /// Initialize the Wcf Configuration Client
        /// </summary>
        internal static void Initialize(StandardServiceParametersBase serviceParameters)
        {
            // Must be called before any instance is built on the non-split path, because it sets
            // the static default path and the binding configurations.
            if (serviceParameters == null)
            {
                throw new ArgumentNullException("serviceParameters");
            }
            // Only the client side checks that the file exists; the host side accepts the path
            // even if the file is absent.
            if (serviceParameters.Side == Side.Client)
            {
                _defaultWcfApplicationConfigFilePath = Path.Combine(WcfConfigurationDeployment.WcfClientParamsDirectory, ConstClass.FileApplicationConfig);
                if (!File.Exists(_defaultWcfApplicationConfigFilePath))
                {
                    throw new WcfApplicationConfigFileNotFoundException(string.Format(CultureInfo.InvariantCulture, ConstClass.MessageWcfApplicationFileNotFound, _defaultWcfApplicationConfigFilePath));
                }
            }
            else
            {
                _defaultWcfApplicationConfigFilePath = Path.Combine(WcfConfigurationDeployment.WcfServiceParamsDirectory, ConstClass.FileHostConfig);
            }


            String serviceModelConfigPath = Path.Combine(WcfConfiguration.GetWcfConfigurationParamPath(serviceParameters.Side), ConstClass.FileConfigurationConfig);
            // Replaces the static binding configurations, so a second call affects all instances.
            BindingConfigurationCollection = WcfConfiguration.LoadWcfConfigurationParam(serviceModelConfigPath);
        }

        /// <summary>
        /// Opens the file as a mapped exe configuration, so it does not have to be the running
        /// program's own config file.
        /// </summary>
        internal static void GetClientSectionFromConfigurationFile(string wcfApplicationConfigFilePath, out ServiceModelSectionGroup serviceModelConfigSectionGroup, out ClientSection clientSection)
        {
            ExeConfigurationFileMap configFileMap = new ExeConfigurationFileMap();
            configFileMap.ExeConfigFilename = wcfApplicationConfigFilePath;

            var configuration = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
            serviceModelConfigSectionGroup = ServiceModelSectionGroup.GetSectionGroup(configuration);
            // The "as" cast yields null if the section exists under another type.
            clientSection = serviceModelConfigSectionGroup.Sections[_sectionServiceClient] as ClientSection;
        }


        /// <summary>
        /// Lets each WCF-aware handler edit owned deployment groups before addresses are refreshed
        /// and service managers are derived from them.
        /// </summary>
        private void DynamicOverloadEndpoints()
        {
            if (_listServiceProviderEventInterface != null)
            {
                foreach (var serviceProviderEventInterface in _listServiceProviderEventInterface)
                {
                    var serviceProviderWcfEvent = serviceProviderEventInterface as IServiceProviderManagementWcfEvents;
                    if (serviceProviderWcfEvent != null)
                    {
                        serviceProviderWcfEvent.ClientConfigurationConfigLoading(_deploymentGroupConfigs.Values);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a separate provider for the same client, configuration type and context whose
        /// IExternalServiceManagerV1 points at the given address; the caller disposes it with
        /// using.
        /// </summary>
        private ServiceProvider GetExternalServiceManagerServiceProvider(string addressExternalServiceManager)
        {
            var serviceProvider = new ServiceProvider(_serviceProvider.CurrentClientConfiguration, _serviceProvider.CurrentConfigurationType, _serviceProvider.ClientContext);
            IServiceProviderManagementEvents isurcharge = new ExternalServiceManagerOverloadAddress(addressExternalServiceManager);
            // Both overloads target the same address, one for the contract's regular endpoint and
            // one for its single-channel form, so both resolve to that candidate.
            serviceProvider.RegisterManagementEvents(isurcharge);

            IServiceProviderManagementEvents isurcharge2 = new SingleChannelExternalServiceManagerOverloadAddress(addressExternalServiceManager);
            serviceProvider.RegisterManagementEvents(isurcharge2);

            // Loading must come after registration so the overloads are applied while endpoints
            // load.
            serviceProvider.LoadDefaultConfig();

            return serviceProvider;
        }

        /// <summary>
        /// On the client the manager is a remote proxy from this provider; on the host it is a
        /// local instance, so no service call is made.
        /// </summary>
        private IExternalServiceManagerV1 GetExternalServiceManagerForThisApplication()
        {
            if (Runtime.ServiceParametersBase.Parameters.Side == Side.Client)
            {
                return _serviceProvider.GetService<IExternalServiceManagerV1>();
            }

            return new ExternalServiceManagerV1(); // Accès local en cas de Host
        }
        
        /// <summary>
        /// Resolves the target application's candidate addresses, asks each candidate's external
        /// service manager for its endpoint list, and rewrites every client endpoint of the
        /// requested contract's deployment group whose contract and config type match. The loop
        /// stops at the first candidate that supplies the requested contract; otherwise one of
        /// three exceptions reports how far the lookup got.
        /// </summary>
        protected override void ServiceLookup(string contractName, string targetApplicationName, ExternalContextV1 context)
        {
            // The WCF name keys _endPointCollection and _proxyFactoryByContractType, while the
            // simple name is compared against the contracts returned by the remote side.
            var strController = StandardContractsAndServicesHelper.GetWCFContractName(contractName, true);
            var simpleContractName = StandardContractsAndServicesHelper.GetContractNameFromWCFContract(contractName);
            IExternalServiceManagerV1 externalServiceManager;
            try
            {
                externalServiceManager = this.GetExternalServiceManagerForThisApplication();
            }
            catch (ContractNotExistException ex)
            {
                var message = FrameworkResources.Instance.GetString("Errors.ExtComNonConfiguredContract", typeof(IExternalServiceManagerV1).Name);
                Trace.Write(ex, message, TraceLevel.Verbose);
                throw new ExternalCommunicationException(message, ex);
            }

            
            
            // Asks the directory for every address at which the third-party application is
            // deployed for this configuration type.
            var res = externalServiceManager.GetAddressesOfTheThirdPartyApplication(targetApplicationName, this._configurationType);

            if (!res.IsSuccess)
            {
                var message = FrameworkResources.Instance.GetString("Errors.ExtComExternalAppCommunicationError", res.ErrorId.ToString(CultureInfo.InvariantCulture), res.ErrorMessage);
                Trace.WriteLine(simpleContractName + " : Communication Fail : " + message, TraceLevel.Verbose);
                throw new ExternalCommunicationException(message);
            }

            var endpointsAdresses = res.Value;
            if (endpointsAdresses == null || !endpointsAdresses.Any())
            {
                Trace.WriteLine($@"{simpleContractName} : No address found for external application : {targetApplicationName} - {this._configurationType}", TraceLevel.Verbose);
                throw new NoExternalApplicationFoundException(FrameworkResources.Instance.GetString("Errors.ExtComNoExternalAppFound", targetApplicationName, this._configurationType));
            }

            // Progress flags for the final checks: externalAppRespond is set when any candidate
            // answers, isContractFoundAndEndPointRequested when any answer succeeds, addressFound
            // when the requested contract itself got an address.
            var isContractFoundAndEndPointRequested = false;
            var externalAppRespond = false;
            var endPointFound = false;
            var addressFound = false;
            foreach (var endpointAddress in endpointsAdresses)
            {
                using (var sp = this.GetExternalServiceManagerServiceProvider(endpointAddress))
                {
                    externalServiceManager = sp.GetService<IExternalServiceManagerV1>();

                    try
                    {
                        var result = externalServiceManager.GetExternalEndPointList(context);
                        externalAppRespond = true;

                        if (result.IsSuccess)
                        {
                            isContractFoundAndEndPointRequested = true;
                            // On a trouvé l'application externe qui expose un EndPoint de type attendu
                            // on va comparer la liste des contrat externe de ce endpoint avec la liste des contrat client
                            // pour mettre à jour les endpoint
                            foreach (var clientEndpoint in _endPointCollection[strController].DeploymentGroupConfig.EndPointElements)
                            {
                                foreach (var extEndpoint in result.Value)
                                {
                                    var wcfContractAddClient =
                                        StandardContractsAndServicesHelper.GetContractNameFromWCFContract(extEndpoint.ContractName);
                                    var wcfContractClient = StandardContractsAndServicesHelper.GetContractNameFromWCFContract(clientEndpoint.Contract);

                                    // Contracts match on simple names, so a remote "Ns.IOrders"
                                    // and a client "Other.IOrders" are treated alike only if
                                    // GetContractNameFromWCFContract reduces both to the same
                                    // text.
                                    if (String.Equals(wcfContractAddClient, wcfContractClient, StringComparison.Ordinal))
                                    {
                                        endPointFound = true;
                                        // The address is only taken when it maps to the same
                                        // configuration type as the client's configured address;
                                        // otherwise the endpoint keeps its address but still
                                        // counts as found.
                                        if (!String.IsNullOrEmpty(extEndpoint.Address)
                                            && (clientEndpoint.Address != null)
                                            // Protection si on retourne le serveur actuel pour éviter d'ouvrir le service en local dans un processus
                                            // non prévus à cet effet par l'architecture
                                            && ConfigHelper.ConvertAddressToConfigType(extEndpoint.Address) == ConfigHelper.ConvertAddressToConfigType(clientEndpoint.Address.AbsoluteUri)
                                            )
                                        {
                                            // 2 Construction et mise a jour de l'address du endpoint avec l'address récupéré auprès du ExternalServiceManager
                                            clientEndpoint.Address = (new UriBuilder(extEndpoint.Address)).Uri;
                                            if (String.Equals(simpleContractName, wcfContractClient, StringComparison.Ordinal))
                                            {
                                                addressFound = true;
                                                // On a trouvé l'adress permettant d'implémenter le serivce attendu.
                                                // On renvoi (ferme le ProxyFactory pour que FindContract recrée le proxy en prenant en compte le nouvelle endpoint
                                                this._proxyFactoryByContractType[strController].CloseService(false);
                                            }

                                            // on met à jour le ResolvedAddressCache avec l'information disponible directement dans cet appel ( evite un deuxieme appel inutil)
                                            _resolvedAddressCache.Add(wcfContractClient, targetApplicationName, this._configurationType, context, extEndpoint.Address);
                                        }
                                    }
                                }
                            }

                            if (addressFound)
                            {
                                // Later candidates are not queried once the requested contract has
                                // an address.
                                break;
                            }
                        }
                        else
                        {
                            // Il faut que debug mode soit actif
                            if (ServiceParametersBase.Parameters.IsDebugMode)
                            {
                                Trace.WriteLine($@"L'application tierce ne décrit pas de EndPoints externes pour le contexte courant (service IExternalServiceManagerV1.GetExternalEndPointList) (Address : '{endpointAddress}' - Code : '{result.ErrorId.ToString(CultureInfo.InvariantCulture)}' - Error : '{result.ErrorMessage}') (contexte : DomainId='{context.DomainId}' - DataSetLabel='{context.DataSetLabel ?? string.Empty}')", TraceLevel.Info);
                            }
                            // An unsuccessful answer still counts as a response, so the next
                            // candidate is tried without raising.
                            continue;
                        }
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        // Unreachable and faulted candidates are logged and skipped; any other
                        // exception is logged and rethrown, ending the lookup.
                        Trace.Write(ex, $@"EndpointNotFoundException raised calling service on address: '{endpointAddress}'. Service lookup will continue on other candidates.",
                            ServiceParametersBase.Parameters.IsDebugMode ? TraceLevel.Verbose : TraceLevel.Info);
                    }
                    catch (CommunicationException ex)
                    {
                        Trace.Write(ex, $@"CommunicationException raised calling service on address: '{endpointAddress}'.  Service lookup will continue on other candidates.", TraceLevel.Info);
                    }
                    catch (Exception ex)
                    {
                        Trace.Write(ex, $@"Exception raised calling service on address: '{endpointAddress}'.", TraceLevel.Info);
                        throw;
                    }
                    finally
                    {
                        var serviceProxyBase = externalServiceManager as IServiceProxyBase;
                        // Runs on every path, including the break and continue, so each
                        // candidate's proxy is closed before its provider is disposed.
                        serviceProxyBase.Close();
                    }
                }
            }

            // Création de l'exception de retour si l'on sort sur une condition ou pas.
            if (!externalAppRespond)
            {
                var message = FrameworkResources.Instance.GetString("Errors.ExtComNoExternalAppResponding");
                Trace.WriteLine(simpleContractName + " : Communication Fail : " + message, TraceLevel.Verbose);
                throw new NoExternalApplicationRespondingException(message);
            }

            if (!isContractFoundAndEndPointRequested)
            {
                var message = FrameworkResources.Instance.GetString("Errors.ExtComNoExternalAppFoundForCurrentDomain");
                Trace.WriteLine(simpleContractName + " : Communication Fail : " + message, TraceLevel.Verbose);
                throw new NoExternalApplicationAcceptingCurrentContextException(message);
            }

            if (!addressFound)
            {
                var message = FrameworkResources.Instance.GetString("Errors.ExtComNoExternalAppFoundForRequestedContract", simpleContractName);
                Trace.WriteLine(simpleContractName + " : Communication Fail : " + message, TraceLevel.Verbose);
                throw new ExternalCommunicationException(message);
            }
        }

        protected override bool NeedApplicationDirectoryToFindContract(string typeContractName)
        {
            // Throws KeyNotFoundException for contracts with no owned endpoint; the two directory
            // contracts are excluded so that finding them never itself requires a directory
            // lookup.
            return _endPointCollection[typeContractName].RequestAppDirectory
                    && !String.Equals(typeContractName, typeof(IExternalServiceManagerV1).FullName, StringComparison.Ordinal)
                    && !String.Equals(typeContractName, typeof(IApplicationDirectoryServiceV1).FullName, StringComparison.Ordinal);
                         
        }

        protected override string GetThirdPartyApplication(string contractName)
        {
            // The third-party application is the one named by the contract's deployment group.
            return _endPointCollection[contractName].DeploymentGroupConfig.ApplicationName;
        }

        protected override string GetRealContractName(string contractName)
        {
            return StandardContractsAndServicesHelper.GetWCFContractName(contractName, true);
        }

        /// <summary>
        /// For each contract type found by reflection that has an owned endpoint, validates its
        /// StandardFaults usage, attaches a service-manager host when needed and registers one
        /// proxy factory. Afterwards every owned endpoint must match either a factory or an
        /// external contract type, or loading fails.
        /// </summary>
        protected override internal void LoadServiceProxyFactoriesByReflexion()
        {
            Stopwatch sw = null;
            if (Runtime.ServiceParametersBase.Parameters.IsDebugMode)
            {
                sw = new Stopwatch();
                sw.Start();
            }

            var explorer = (WcfContractsAndServicesExplorer)this.GetContractsAndServicesExplorer();

            foreach (var type in explorer.ContractTypes)
            {
                bool hasEndPoint = false;

                ApplicationHost applicationHost = null;
                // Endpoints are keyed by the WCF contract name, so the reflected type's name is
                // converted before the lookup.
                string standardTechnicalServiceName = StandardContractsAndServicesHelper.GetWCFContractName(type.FullName, true); 

                if (_endPointCollection.ContainsKey(standardTechnicalServiceName))
                {
                    if (type.GetCustomAttributes(typeof(StandardFaultsAttribute), false).Length > 0)
                    {
                    
                        // Persistent services get no ApplicationHost; the others share the host of
                        // the service manager on their base address.
                        if (!ConfigHelper.IsPersistentService(this._endPointCollection[standardTechnicalServiceName].EndpointElement.Name))
                        {
                            // Créé un serviceManager si cet endpoint le nécessite.
                            String providerManagerEndPointName = String.Empty;
                            GetManagerEndPointInfos(standardTechnicalServiceName, out providerManagerEndPointName);
                            applicationHost = GetApplicationHostServiceManager(providerManagerEndPointName);
                        }

                        if (_endPointCollection[standardTechnicalServiceName].RequestAppDirectory)
                        {
                            // A standard-faults contract cannot be resolved through the
                            // application directory, so the group's requestAppDirectory setting is
                            // rejected here.
                            throw new RequestAppDirectoryNotAvailableException(String.Format(CultureInfo.CurrentCulture, "Le contract {0} contient l'attribut StandardFaults. Il n'est pas compatible avec l'attribut 'requestAppDirectory' définit sur son groupe de déploiement, ce contrat doit être un contrat externe.", standardTechnicalServiceName));
                        }
                    }
                    else
                    {
                        // Contracts without StandardFaults are still accepted unless they derive
                        // from IServiceBase, for which the attribute is mandatory.
                        if (type.GetInterfaces().Contains(typeof(IServiceBase)))
                        {
                            throw new StandardFaultsAttributeException(String.Format(CultureInfo.CurrentCulture, "Le contract {0} ne contient pas l'attribut StandardFaults. Cet attribut est obligatoire", standardTechnicalServiceName));
                        }
                    }
                    hasEndPoint = true;
                }

                if (hasEndPoint)
                {
                    if (!this._proxyFactoryByContractType.ContainsKey(standardTechnicalServiceName))
                    {
                        AddNewProxyFactory(type, explorer, applicationHost);
                    }
                    else
                    {
                        // Two assemblies exposing the same contract name would make the factory
                        // ambiguous, so loading stops.
                        throw new ContractAlreadyExistException("Le contract " + type.FullName + " est déjà présent dans une autre dll");
                    }
                }
            }

            if (sw != null)
            {
                sw.Stop();
                Lanlavik.Diagnostics.Trace.WriteLine("Temps de chargement de la configuration service : " + sw.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture) + " ms.", TraceLevel.Debug);
            }

            // A quick count test first; only on mismatch are the endpoints walked to name the
            // contract that no loaded assembly defines. With 5 endpoints, 3 factories and 1
            // external type, the walk runs.
            if (this._proxyFactoryByContractType.Count + explorer.ExternalContractTypes.Count() != this._endPointCollection.Count)
            {
                foreach (var contractName in this._endPointCollection.Keys)
                {
                    if (!this._proxyFactoryByContractType.ContainsKey(contractName) && !explorer.ExternalContractTypes.Any(type => type.FullName == contractName))
                    {
                        throw new ContractNotExistException(
                            "Le contrat " + contractName +
                            " est référencé par une Endpoint dans le fichier de configuration client mais il n’apparaît pas dans les dll de contrats chargées par réflexion.");
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so derived configurations can register other factory kinds; here standard
        /// contracts get no factory, and each factory reads its endpoint by name from the same
        /// config file.
        /// </summary>
        protected virtual void AddNewProxyFactory(Type type, CustomContractsAndServicesExplorer explorer, Configuration.Internal.ApplicationHost applicationHost)
        {
            if (!StandardContractsAndServicesHelper.IsWCFNameOfStandardContract(type.FullName))
            {
                this._proxyFactoryByContractType.Add(type.FullName, new Configuration.Internal.ServiceProxyFactory(
                    (WCFContractsAssembly)explorer.AssembliesWithContracts[type.Assembly],
                    this._wcfApplicationConfigFilePath,
                    this._endPointCollection[type.FullName].EndpointElement.Name,
                    applicationHost, type.FullName));
            }
        }

        #region ApplicationHostManager



        /// <summary>
        /// Returns the cached host for a manager endpoint name or creates and caches one, so all
        /// contracts on a base address share a single host.
        /// </summary>
        private ApplicationHost GetApplicationHostServiceManager(String managerEndPointName)
        {
            if (_applicationHostCollection.ContainsKey(managerEndPointName))
            {
                return _applicationHostCollection[managerEndPointName];
            }
            else
            {
                ApplicationHost applicationHost = new ApplicationHost(managerEndPointName, _wcfApplicationConfigFilePath, this._serviceProvider);
                _applicationHostCollection.Add(managerEndPointName, applicationHost);
                return applicationHost;
            }
        }

        #endregion

        /// <summary>
        /// retourne le endPointManagerName du endPoint donné
        /// </summary>
        private void GetManagerEndPointInfos(string contractName, out string endPointManagerName)
        {
            // Uses the same base-address conversion as CreateServiceManagerEndPoints, so any owned
            // endpoint normally finds its manager; the exception covers a miss.
            var address = _endPointCollection[contractName].EndpointElement.Address.ToString();
            var baseAddress = ConfigHelper.ConvertAddressToBaseAddress(address);

            if (this._hostManagerCollection.ContainsKey(baseAddress))
            {
                endPointManagerName = this._hostManagerCollection[baseAddress].Name;
            }
            else
            {
                throw new ServiceManagerNotFoundException(string.Format(CultureInfo.CurrentCulture, ConstClass.MessageServiceManagerNotFoundException, baseAddress));
            }
        }
        #endregion

        /// <summary>
        /// Closes every service-manager host and forgets them, so a later load creates fresh hosts.
        /// </summary>
        protected internal override void UnloadCurrentConfig()
        {
            foreach (ApplicationHost applicationHost in _applicationHostCollection.Values)
            {
                applicationHost.CloseManager();
            }
            _applicationHostCollection.Clear();
        }

        #region internal class

        /// <summary>
        /// Overload handler that redirects the IExternalServiceManagerV1 contract, identified by
        /// its full type name, to a fixed address; used by GetExternalServiceManagerServiceProvider
        /// for each candidate.
        /// </summary>
        internal class ExternalServiceManagerOverloadAddress : OverloadContractAddress
        {
            public ExternalServiceManagerOverloadAddress(string address) : base(typeof(IExternalServiceManagerV1).ToString(), address)
            {
            }

        }
        #endregion 
    }
}
