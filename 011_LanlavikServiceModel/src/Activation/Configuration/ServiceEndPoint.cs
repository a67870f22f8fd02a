/*
 * Holds one service endpoint's settings: address, contract, binding, binding configuration name
 * and a persistence flag, all set by the constructor. Only Address and the optional public address
 * can change afterwards, and only through internal setters. GetPublicAddressForExternalClients
 * chooses which of the two addresses to give out.
 */
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Configuration;
using Lanlavik.ServiceModel.Activation.Configuration.Schema;

namespace Lanlavik.ServiceModel.Activation.Configuration
{
    /// <summary>
    /// Class updated from ptm
    /// </summary>
    public class ServiceEndPoint
    {
        private string _address = string.Empty;
        private readonly string _contract = string.Empty;
        private readonly string _binding = string.Empty;
        private readonly string _bindingConfiguration = string.Empty;
        private readonly bool _persistent = false;
        /// <summary>
        /// Starts null, which means no public override exists, so Address is the one given out.
        /// </summary>
        private string _optionnalPublicAddress = null;

        public string Address { get { return _address; } internal set { _address = value; } }
        public string Contract { get { return _contract; } }
        public string Binding { get { return _binding; } }
        public string BindingConfiguration { get { return _bindingConfiguration; } }
        public bool Persistent { get { return _persistent; } }
        public string OptionnalPublicAddress { get { return _optionnalPublicAddress; } internal set { _optionnalPublicAddress = value; } }

        public ServiceEndPoint(string address, string contract, string binding, string bindingConfiguration, bool persistent)
        {
            _address = address;
            _contract = contract;
            _binding = binding;
            _bindingConfiguration = bindingConfiguration;
            _persistent = persistent;
        }

        internal string GetPublicAddressForExternalClients()
        {
            return string.IsNullOrWhiteSpace(OptionnalPublicAddress) ? Address : OptionnalPublicAddress;
        }
    }
}
