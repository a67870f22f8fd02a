/*
 * Base class for per-protocol client configurations, each of which holds one proxy factory per
 * contract full name. LoadServiceProxyFactoriesByReflexion walks the contract types from the
 * explorer registered for this protocol. For each type it finds the configured contract, looking
 * in client deployments first and then in server deployment and consume groups, and adds a factory
 * when the protocols match. FindProxyFactoryByContractType returns a stored factory; when a
 * subclass asks for it, the service address is resolved first through ServiceLookup, guarded by a
 * cache. LoadConfig records the configuration used by those lookups, and CloseAllServices closes
 * and drops every factory.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;

using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Serialization;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Runtime.Proxies;

using Lanlavik.Progiciel.ServiceModel;


namespace Lanlavik.ServiceModel.Configuration.Internal
{
    internal abstract class CustomClientConfiguration
    {
        #region Members

        /// <summary>
        /// Set once in the constructor. It chooses the explorer and filters out contracts of other
        /// protocols.
        /// </summary>
        private readonly ProtocolType _protocolType;
        /// <summary>
        /// Checked before ServiceLookup. Its key is the service name, target application,
        /// configuration type and external context.
        /// </summary>
        protected readonly ResolvedAddressCache _resolvedAddressCache = new ResolvedAddressCache();
        /// <summary>
        /// Keyed by contract full name. A second contract type with the same full name makes
        /// loading throw ContractAlreadyExistException.
        /// </summary>
        protected readonly Dictionary<string, ServiceProxyFactoryBase> _proxyFactoryByContractType = new Dictionary<string, ServiceProxyFactoryBase>();

        /// <summary>
        /// ServiceProvider of the ClientConfiguration.
        /// </summary>
        protected readonly Lanlavik.ServiceModel.ServiceProvider _serviceProvider = null;

        /// <summary>
        /// Set by LoadConfig, and part of the resolved-address cache key.
        /// </summary>
        protected ConfigurationType _configurationType;
        protected string _clientConfiguration = string.Empty;

        #endregion

        #region Cosntructor and initialization methods

        public CustomClientConfiguration(ClientConfiguration clientConfiguration, ProtocolType protocolType)
        {
            this._protocolType = protocolType;
            this._serviceProvider = clientConfiguration.ServiceProvider;
        }

        /// <summary>
        /// The base version does nothing, and subclasses may release what they loaded.
        /// </summary>
        protected internal virtual void UnloadCurrentConfig() { }

        #endregion

        #region Service proxys factories

        protected internal ProtocolType ProtocolType { get { return this._protocolType; } }

        protected internal virtual ServiceProxyFactoryBase FindProxyFactoryByContractType(Type contractType)
        {
            // The mapped name must match the keys stored while loading, and those are raw contract
            // full names.
            string contractName = this.GetRealContractName(contractType.FullName);

            if (!this._proxyFactoryByContractType.ContainsKey(contractName))
            {
                // A contract that has no factory for this protocol gives null, not an exception.
                return null;
            }
            else
            {
                // The base returns false here, so the lookup below runs only in subclasses that
                // override NeedApplicationDirectoryToFindContract.
                if (this.NeedApplicationDirectoryToFindContract(contractName))
                {
                    string thirdPartyApplicationName = this.GetThirdPartyApplication(contractName);

                    ExternalContextV1 externalContext = new ExternalContextV1();
                    // On the client side, the provider's own client context is copied. Otherwise
                    // the current service call's context is copied, so a lookup made inside a
                    // service carries its caller's context.
                    if (ServiceParametersBase.Parameters.Side == Side.Client)
                    {
                        this._serviceProvider.ClientContext.CopyToExternalContext(externalContext);
                    }
                    else
                    {
                        Lanlavik.ServiceModel.ServiceContextBase.Current.CopyToExternalContext(externalContext);
                    }

                    // The cache and ServiceLookup use this derived service name, not the full WCF
                    // contract name.
                    string serviceName = StandardContractsAndServicesHelper.GetContractNameFromWCFContract(contractName);
                    
                    // Double-checked locking. The first test avoids taking the shared lock on a
                    // cache hit. The second test, inside the lock, stops two threads from both
                    // running ServiceLookup for the same key.
                    if (!this._resolvedAddressCache.Contains(serviceName, thirdPartyApplicationName, this._configurationType, externalContext))
                    {
                        lock (ClientConfiguration.LoadConfigLockAppDir)
                        {
                            if (!this._resolvedAddressCache.Contains(serviceName, thirdPartyApplicationName, this._configurationType, externalContext))
                            {
                                this.ServiceLookup(serviceName, thirdPartyApplicationName, externalContext); // Pour les proxy de config Réseau et Front Agence
                            }
                        }
                    }
                }
                // The same stored factory is returned whether or not a lookup ran.
                return this._proxyFactoryByContractType[contractName];
            }
        }

        /// <summary>
        /// Methode de recherche dans le service directory de la dll où se trouve le contract, en fonction du nom du contract.
        /// </summary>
        protected abstract void ServiceLookup(string contractName, string targetApplicationName, ExternalContextV1 context);

        protected virtual bool NeedApplicationDirectoryToFindContract(string typeContractName)
        {
            return false;
        }

        protected abstract string GetThirdPartyApplication(string contractName);

        /// <summary>
        /// Identity by default. An override must map to the full-name keys used in
        /// _proxyFactoryByContractType.
        /// </summary>
        protected virtual string GetRealContractName(string contractName)
        {
            return contractName;
        }

        /// <summary>
        /// Each factory is closed without requiring it to be open, and then the map is cleared.
        /// After that, lookups return null until the factories are loaded again.
        /// </summary>
        protected internal virtual void CloseAllServices()
        {
            foreach (ServiceProxyFactoryBase proxyFactory in this._proxyFactoryByContractType.Values)
            {
                proxyFactory.CloseService(false);
            }

            this._proxyFactoryByContractType.Clear();
        }

        /// <summary>
        /// Charger les proxys par introspection
        /// </summary>
        protected internal virtual void LoadServiceProxyFactoriesByReflexion()
        {
            // Throws InvalidOperationException if no explorer is registered for this protocol.
            CustomContractsAndServicesExplorer containerAssemblies = this.GetContractsAndServicesExplorer();

            foreach (System.Type contractType in containerAssemblies.ContractTypes)
            {
                string contractFullName = contractType.FullName;
                ContractBase contract = null;

                // Chercher d'abord dans les contrats de type client
                foreach (ClientDeployment clientDeployment in ConfigurationDeployment.Instance.ClientDeploymentCollection)
                {
                    // The first client deployment that knows the contract wins, and server
                    // deployments are then not searched.
                    contract = clientDeployment.DeploymentGroupCollection.FindContract(contractFullName);
                    if (contract != null)
                    {
                        break;
                    }
                }

                // Ensuite dans les services
                if (contract == null)
                {
                    // Within each server deployment, deployment groups come before consume groups,
                    // and the first match stops the search.
                    foreach (ServerDeployment serverDeployment in ConfigurationDeployment.Instance.ServerDeploymentCollection)
                    {
                        contract = serverDeployment.DeploymentGroupCollection.FindContract(contractFullName);
                        if (contract == null)
                        {
                            contract = serverDeployment.ConsumeGroupCollection.FindContract(contractFullName);
                        }
                        if (contract != null)
                        {
                            break;
                        }
                    }
                }

                // Types with no configured contract, or with a contract of another protocol, are
                // skipped without error.
                if (contract != null && contract.ProtocolType == this.ProtocolType)
                {
                    // The map is not cleared here, so a second call without CloseAllServices in
                    // between throws on the first matching contract.
                    if (!this._proxyFactoryByContractType.ContainsKey(contractFullName))
                    {
                        AddNewProxyFactory(contractType, contract);
                    }
                    else
                    {
                        throw new ContractAlreadyExistException("Le contract " + contractType.FullName + " est déjà présent dans une autre dll");
                    }
                }
            }
        }

        /// <summary>
        /// The base version stores nothing, so factories exist only when a subclass adds them to
        /// _proxyFactoryByContractType.
        /// </summary>
        protected virtual void AddNewProxyFactory(Type contractType, ContractBase contract)
        {
            // Redefined in class need using.
        }

        /// <summary>
        /// The base version only records both values. Overrides should keep setting
        /// _configurationType because the address cache key depends on it.
        /// </summary>
        protected internal virtual void LoadConfig(string clientConfiguration, ConfigurationType configurationType)
        {
            this._configurationType = configurationType;
            this._clientConfiguration = clientConfiguration;
        }

        #endregion

        #region Private methods

        protected CustomContractsAndServicesExplorer GetContractsAndServicesExplorer()
        {
            CustomContractsAndServicesExplorer customContractsAndServicesExplorer = ContractsAndServicesExplorer.Instance[this.ProtocolType];

            if (customContractsAndServicesExplorer == null)
            {
                throw new InvalidOperationException("Error : The CustomContractsAndServicesExplorer for the protocol " + this.ProtocolType.ToString() + " is not registered !");
            }

            return customContractsAndServicesExplorer;
        }

        #endregion
    }
}
