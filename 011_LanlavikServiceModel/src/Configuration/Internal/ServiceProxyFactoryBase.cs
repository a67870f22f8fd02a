/*
 * Proxy factory base. GetService obtains the proxy implementation type and passes it, together
 * with the client context and provider, to the subclass's InternalGetService. The generic subclass
 * finds that type in its contract assembly's proxy assembly under the contract name plus "_Proxy".
 * Its CloseService closes any held proxy and forgets it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Serialization;
using Lanlavik.ServiceModel.Runtime.Proxies;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    internal abstract class ServiceProxyFactoryBase
    {
        internal abstract void CloseService(bool throwExceptionIfNotOpened);

        internal TInnerService GetService<TService, TInnerService>(ClientContextBase context, ServiceProvider serviceProvider)
        {
            Type serviceProxyType = this.GetImplementationType();

            return this.InternalGetService<TService, TInnerService>(serviceProxyType, context, serviceProvider);
        }

        /// <summary>
        /// Single-type form, in which the requested and returned types are the same.
        /// </summary>
        internal TService GetService<TService>(ClientContextBase context, ServiceProvider serviceProvider)
        {
            return this.GetService<TService, TService>(context, serviceProvider);
        }

        protected abstract TInnerService InternalGetService<TService, TInnerService>(Type type, ClientContextBase context, ServiceProvider serviceProvider);

        protected abstract Type GetImplementationType();
    }


    internal abstract class ServiceProxyFactoryBase<TContractAssembly> : ServiceProxyFactoryBase where TContractAssembly : ContractsAssembly
    {
        #region Membres

        protected TContractAssembly _assemblyContracts;
        protected string _contractName = string.Empty;
        protected IServiceProxyBase _serviceProxy = null;

        protected virtual string ProxyName
        {
            // For example, contract "My.IOrders" gives the type name "My.IOrders_Proxy".
            get { return this._contractName + "_Proxy"; }
        }

        #endregion

        #region creation et Initialization

        public ServiceProxyFactoryBase(TContractAssembly assemblyContracts, string contractName)
        {
            this._contractName = contractName;
            this._assemblyContracts = assemblyContracts;
        }

        protected override Type GetImplementationType()
        {
            // Assembly.GetType returns null when no type has that name, and that null is then
            // passed on to InternalGetService.
            return this._assemblyContracts.ProxyAssembly.GetType(this.ProxyName);
        }

        internal override void CloseService(bool throwExceptionIfNotOpened)
        {
            if (this._serviceProxy != null)
            {
                this._serviceProxy.Close();
            }

            // Cleared so that a repeated call does nothing.
            this._serviceProxy = null;
        }
        #endregion
    }
}
