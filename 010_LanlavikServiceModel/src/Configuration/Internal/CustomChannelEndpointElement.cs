/*
 * Wraps a WCF client endpoint element and derives deployment metadata from its name, contract,
 * address and headers. The metadata covers the configuration type, client configuration name,
 * application name and version, deployment group, and flags for specific address, service manager
 * and app-directory requests. Parsing runs once in the constructor and may replace the endpoint's
 * header collection with an empty one, so the wrapped element is changed. ExtractMachineAddress
 * and BuildDelpoymentGroupConfig then build their results from these values.
 */
using System;
using System.Globalization;
using System.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Activation;
using Lanlavik.ServiceModel.Internal;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
	public class CustomChannelEndpointElement
	{
		private readonly ChannelEndpointElement _endpointElement;
		private DeploymentGroupConfig _deploymentGroupConfig;

        public ChannelEndpointElement EndpointElement
        {
            get { return _endpointElement; }
        }

        internal string DeploymentGroupName { get; private set; }

        public string ClientConfigurationName { get; private set; }

        public string ConfigType { get; private set; }

        internal string ApplicationName { get; private set; }

        internal string ApplicationVersion { get; private set; }

        internal bool IsSpecificAddress { get; private set; }

        internal bool RequestAppDirectory { get; set; }

        public bool IsServiceManager { get; private set; }

        public DeploymentGroupConfig DeploymentGroupConfig
        {
            get { return _deploymentGroupConfig; }
            internal set { _deploymentGroupConfig = value; }
        }

        public CustomChannelEndpointElement(ChannelEndpointElement channelEndpointElement)
        {
            _endpointElement = channelEndpointElement;
            InitFromEndpointElements();
        }

        public CustomChannelEndpointElement(ChannelEndpointElement channelEndpointElement, DeploymentGroupConfig deploymentGroupConfig)
        {
            _endpointElement = channelEndpointElement;
            _deploymentGroupConfig = deploymentGroupConfig;
            InitFromEndpointElements();
        }

        private void InitFromEndpointElements()
        {
            ChannelEndpointElement endpoint = _endpointElement;

			// Both values are words of the endpoint name split on "_", taken by position through
			// ExtractWord.
			ClientConfigurationName = StringHelper.ExtractWord(2, endpoint.Name, "_");
			ConfigType = StringHelper.ExtractWord(1, endpoint.Name, "_");

            IsServiceManager = string.Equals(endpoint.Contract, typeof(IServiceManager).FullName, StringComparison.OrdinalIgnoreCase);

            // When the first header is named "SpecificAddress", header 1 holds the application
            // name and header 2 the deployment group name. At least three headers are needed, or
            // indexing throws. The headers are then replaced with an empty collection.
            if (endpoint.Headers.Headers?.Count > 0 && // Mono gives a null header collection to an endpoint without headers.
                 string.Equals(endpoint.Headers.Headers[0].Name, "SpecificAddress", StringComparison.Ordinal))
            {
                ApplicationName = endpoint.Headers.Headers[1].Name;
                DeploymentGroupName = endpoint.Headers.Headers[2].Name;
                IsSpecificAddress = true;

                endpoint.Headers.Headers = new System.ServiceModel.Channels.AddressHeaderCollection();
            }
            else
            {
                // Otherwise both names come from the address path. For "/Orders_2/Group1/Svc",
                // splitting on '/' gives "", "Orders_2", "Group1" and "Svc", so the path needs at
                // least two segments.
                UriBuilder builder = new UriBuilder(endpoint.Address);
                string[] strPartPath = builder.Path.Split('/');

                ApplicationName = strPartPath[1];
                DeploymentGroupName = strPartPath[2];
            }

            // "Orders_2" becomes name "Orders" and version "2"; any segment after a second
            // underscore is dropped.
            if (ApplicationName != null && ApplicationName.IndexOf("_", StringComparison.Ordinal) > -1)
            {
                string[] nameAndVersion = ApplicationName.Split(new[] { '_' });
                ApplicationName = nameAndVersion[0];
                ApplicationVersion = nameAndVersion[1];
            }
            else
            {
                ApplicationVersion = string.Empty;
            }

            // If the specific-address branch already emptied the headers, this check finds none.
            // Header 1's name must parse as a bool such as "true", or bool.Parse throws.
            if (endpoint.Headers.Headers?.Count > 0 && string.Equals(endpoint.Headers.Headers[0].Name, "RequestAppDirectory", StringComparison.Ordinal))
            {
                RequestAppDirectory = bool.Parse(endpoint.Headers.Headers[1].Name);

                endpoint.Headers.Headers = new System.ServiceModel.Channels.AddressHeaderCollection(); // Removing AddressHeaderCollection of RequestApplicationDirectory to the endpoints excepted services.machine.config   
            }
        }

        internal string ExtractMachineAddress()
        {
            var address = new UriBuilder(EndpointElement.Address);
            string machine = (address.Port != -1) ? address.Host + ":" + address.Port.ToString(CultureInfo.InvariantCulture) : address.Host;
            return machine;
        }


        internal DeploymentGroupConfig BuildDelpoymentGroupConfig()
        {
            var deploymentGroupConfig = new DeploymentGroupConfig(DeploymentGroupName)
            {
                ApplicationName = ApplicationName,
                RequestAppDirectory = RequestAppDirectory,
                Version = ApplicationVersion
            };
            // Specific-address endpoints carry their full address into SpecificAddress; all others
            // get an empty MachineAddress.
            if (IsSpecificAddress)
            {
                deploymentGroupConfig.SpecificAddress = EndpointElement.Address.ToString();
            }
            else
            {
                deploymentGroupConfig.MachineAddress = string.Empty;
            }

            return deploymentGroupConfig;
        }
    }
}
