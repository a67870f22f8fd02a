/*
 * Immutable pairing of a contract name with an address, registered on a service provider through
 * RegisterManagementEvents, as ServiceLookup does for each matching endpoint address; its
 * unhandled-exception hook does nothing.
 */
using Lanlavik.ServiceModel;

namespace Lanlavik.ServiceModel.Configuration
{
    internal class SingleChannelOverloadContractAddress : IServiceProviderManagementEvents
    {
        private readonly string _contractName;
        private readonly string _address;

        internal string ContractName => _contractName;

        internal string Address => _address;

        #region Constructor
        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <param name="contractName">Name of the contract</param>
        /// <param name="address">Address to overload</param>
        public SingleChannelOverloadContractAddress(string contractName, string address)
        {
            _contractName = contractName;
            _address = address;
        }
        #endregion Constructor

        /// <summary>
        /// Ignores unhandled service exceptions.
        /// </summary>
        public void UnhandledServiceException(Lanlavik.ServiceModel.UnhandledServiceException ex)
        {
        }
    }
}
