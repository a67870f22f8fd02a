namespace Lanlavik.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.ServiceModel.Configuration;
    using Lanlavik.ServiceModel.Configuration;
    using Lanlavik.ServiceModel.Configuration.Internal;
    using UriBuilder = System.UriBuilder;

    /// <summary>
    /// Permet de stocker les variables de la configuration d'un deployment group..
    /// </summary>
    public class DeploymentGroupConfig
    {
        /// <summary>
        /// The channel elements.
        /// </summary>
        private ReadOnlyCollection<ChannelEndpointElement> _endPointElements;

        /// <summary>
        /// The name.
        /// </summary>
        private readonly string _name = string.Empty;

        /// <summary>
        /// The machine address key value.
        /// </summary>
        private string _machineAddress = string.Empty;

        /// <summary>
        /// The specific address.
        /// </summary>
        private string _specificAddress = string.Empty;

        /// <summary>
        /// The application name key value.
        /// </summary>
        private string _applicationName = string.Empty;

        /// <summary>
        /// The application version key value.
        /// </summary>
        private string _version = string.Empty;

        /// <summary>
        /// The request app directory key value.
        /// </summary>
        private bool _requestAppDirectory = false;

        /// <summary>
        /// The contracts.
        /// </summary>
        private List<string> _contracts = new List<string>();

        /// <summary>
        /// The internal end point elements.
        /// </summary>
        private readonly List<CustomChannelEndpointElement> _internalEndPointElements = new List<CustomChannelEndpointElement>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentGroupConfig"/> class.
        /// </summary>
        /// <param name="name">group name.</param>
        internal DeploymentGroupConfig(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Gets the group name.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Gets the contracts.
        /// </summary>
        internal List<string> ContractsList
        {
            get
            {
                return _contracts;
            }
        }

        /// <summary>
        /// Gets the contracts.
        /// </summary>
        public ReadOnlyCollection<string> Contracts
        {
            get
            {
                return _contracts.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets or sets the machine address key value.
        /// </summary>
        public string MachineAddress
        {
            get
            {
                { return _machineAddress; }
            }

            set
            {
                { _machineAddress = value; }
            }
        }

        /// <summary>
        /// Gets or sets the address complete à utiliser
        /// </summary>
        public string SpecificAddress
        {
            get
            {
                { return _specificAddress; }
            }

            set
            {
                { _specificAddress = value; }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether gets the request app directory key value.
        /// </summary>
        public bool RequestAppDirectory
        {
            get
            {
                { return _requestAppDirectory; }
            }

            set
            {
                { _requestAppDirectory = value; }
            }
        }

        /// <summary>
        /// Gets or sets the application name key value.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                { return _applicationName; }
            }

            set
            {
                { _applicationName = value; }
            }
        }

        /// <summary>
        /// Gets or sets the application version key value.
        /// </summary>
        public string Version
        {
            get
            {
                { return _version; }
            }

            set
            {
                { _version = value; }
            }
        }

        /// <summary>
        /// Gets the internal end point elements.
        /// </summary>
        internal List<CustomChannelEndpointElement> InternalEndPointElements
        {
            get { return _internalEndPointElements; }
        }

        /// <summary>
        /// Gets the end point elements.
        /// </summary>
        public ReadOnlyCollection<ChannelEndpointElement> EndPointElements
        {
            get
            {
                // Built once on first read; endpoints added afterwards through
                // AddCustomEndpointElement do not appear in this cached list.
                if (_endPointElements == null && InternalEndPointElements != null)
                {
                    _endPointElements = InternalEndPointElements.Select(e => e.EndpointElement).ToList().AsReadOnly();
                }

                return _endPointElements;
            }
        }

        /// <summary>
        /// Updates the end point elements addresses.
        /// </summary>
        internal void UpdateEndPointElementsAddresses()
        {
            foreach (CustomChannelEndpointElement element in InternalEndPointElements)
            {
                // A specific address wins over every other setting and replaces each endpoint's
                // whole address.
                if (!string.IsNullOrEmpty(SpecificAddress))
                {
                    UriBuilder uriBuilder = new UriBuilder(SpecificAddress);
                    element.EndpointElement.Address = uriBuilder.Uri;
                    continue;
                }

                // If contract require a specific directory path, doesn't update endpoint element
                if (element.RequestAppDirectory)
                {
                    continue;
                }

                // Otherwise the host, port and first path segment are rebuilt from the group's
                // machine address, application name and version.
                var uri = DeploymentGroupConfig.BuildAdressUriWithOverload(element.EndpointElement.Address, this._applicationName, this._machineAddress, this._version);
                element.EndpointElement.Address = uri.Uri;
            }
        }

        /// <summary>
        /// Permet de recalculer l'addresse pour l'appel d'un service.
        /// </summary>
        /// <param name="addressToOverload">The address to overload.</param>
        /// <param name="applicationName">The application Name.</param>
        /// <param name="machineAddress">The machine Address.</param>
        /// <param name="version">The application Version.</param>
        /// <returns>L'url surchgé.</returns>
        internal static UriBuilder BuildAdressUriWithOverload(Uri addressToOverload, string applicationName, string machineAddress, string version)
        {
            Requires.NotNull(addressToOverload, "addressToOverload");
            Requires.NotNullOrEmpty(applicationName, "applicationName");
            UriBuilder addressToOverloadUri = new UriBuilder(addressToOverload);
            // With no machine address the endpoint's own host and port are kept, so only the
            // application path changes.
            if (string.IsNullOrWhiteSpace(machineAddress))
            {
                machineAddress = addressToOverloadUri.Host;
                if (addressToOverloadUri.Port > 0)
                {
                    machineAddress = string.Join(":", new string[] { machineAddress, addressToOverloadUri.Port.ToString() });
                }
            }

            // The machine address may carry a port, for example "srv:8080"; it is parsed against
            // the endpoint's scheme to split host and port.
            Uri uriMachine = new Uri(addressToOverloadUri.Scheme + "://" + machineAddress);

            addressToOverloadUri.Host = uriMachine.Host;
            // A machine address without a port keeps the endpoint's existing port.
            if (!uriMachine.IsDefaultPort || machineAddress.TrimEnd('/').EndsWith(":" + uriMachine.Port.ToString(), StringComparison.Ordinal))
            {
                addressToOverloadUri.Port = uriMachine.Port;
            }

            // The first path segment is replaced. Example: "/OldApp/Svc.svc" with application
            // "App" gives "/App/Svc.svc", and with version "2" gives "/App_2/Svc.svc". A path with
            // no second "/" makes IndexOf return -1 and Remove throw.
            if (string.IsNullOrEmpty(version))
            {
                addressToOverloadUri.Path = "/" + applicationName + addressToOverloadUri.Path.Remove(0, addressToOverloadUri.Path.IndexOf("/", 1, addressToOverloadUri.Path.Length - 1, System.StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                addressToOverloadUri.Path = "/" + applicationName + "_" + version + addressToOverloadUri.Path.Remove(0, addressToOverloadUri.Path.IndexOf("/", 1, addressToOverloadUri.Path.Length - 1, System.StringComparison.OrdinalIgnoreCase));
            }

            return addressToOverloadUri;
        }

        /// <summary>
        /// Permet d'ajouter un endpoint customisé à la liste.
        /// </summary>
        /// <param name="customEndPoint">The custom end point.</param>
        internal void AddCustomEndpointElement(CustomChannelEndpointElement customEndPoint)
        {
            InternalEndPointElements.Add(customEndPoint);
            // Contracts stay in step with endpoints, one entry per endpoint, duplicates included.
            ContractsList.Add(customEndPoint.EndpointElement.Contract);
        }
    }
}
