using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using Lanlavik.ServiceModel.Activation;
using Lanlavik.ServiceModel.Compression;

namespace Lanlavik.ServiceModel.Configuration.Internal
{
    /// <summary>
    /// A channel factory whose endpoint comes from a given WCF configuration file (not from the
    /// process's own configuration): address, binding and its configuration, endpoint behaviours,
    /// and the message encoder of the binding configuration (text or binary, compressed or not),
    /// as the services host sets them on its side.
    /// </summary>
    internal class CustomChannelFactory<TChannel> : ChannelFactory<TChannel>
    {
        private readonly string _wcfFileConfig;
        private readonly ServiceProvider _serviceProvider;

        public CustomChannelFactory(string endpointConfigurationName, string wcfFileConfig, ServiceProvider serviceProvider)
            : base(typeof(TChannel))
        {
            _wcfFileConfig = wcfFileConfig;
            _serviceProvider = serviceProvider;
            InitializeEndpoint(endpointConfigurationName, null);
        }

        protected override void ApplyConfiguration(string configurationName)
        {
            ServiceModelSectionGroup sectionGroup = ClientConfigurationSectionCache.GetServiceModelSectionGroup(_wcfFileConfig);
            // The client configuration's own endpoints come first: they carry the addresses set at
            // run time (overloads, addresses found through the application directory). A service
            // manager endpoint is not in the file: the client configuration derives it from the base
            // address of the services' endpoints.
            ChannelEndpointElement endpointElement = new[] { ProtocolType.WCF, ProtocolType.WCFStandard }
                .Select(protocolType => _serviceProvider?.ClientConfiguration?[protocolType] as WcfClientConfiguration)
                .Where(clientConfiguration => clientConfiguration != null)
                .SelectMany(clientConfiguration => clientConfiguration.EndPointCollection.Values.Select(endPoint => endPoint.EndpointElement)
                    .Concat(clientConfiguration.HostManagerByNameCollection.Values))
                .Concat(ClientConfigurationSectionCache.GetClientSection(_wcfFileConfig).Endpoints.OfType<ChannelEndpointElement>())
                .FirstOrDefault(element => string.Equals(element.Name, configurationName, StringComparison.Ordinal));
            if (endpointElement == null)
            {
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "Endpoint '{0}' not found in '{1}'.", configurationName, _wcfFileConfig));
            }

            Endpoint.Name = endpointElement.Name;
            Endpoint.Address = new EndpointAddress(endpointElement.Address);
            Endpoint.Binding = MappedConfiguration.CreateBinding(sectionGroup, endpointElement.Binding, endpointElement.BindingConfiguration);
            if (!string.IsNullOrEmpty(endpointElement.BehaviorConfiguration))
            {
                foreach (BehaviorExtensionElement behaviorElement in sectionGroup.Behaviors.EndpointBehaviors[endpointElement.BehaviorConfiguration])
                {
                    Endpoint.Behaviors.Add((IEndpointBehavior)MappedConfiguration.CreateBehavior(behaviorElement));
                }
            }

            // Mono does not take contract behaviours from the contract's attributes: without
            // [StandardFaults] the client would not know the fault that the service sends.
            if (Endpoint.Contract.ContractType.IsDefined(typeof(StandardFaultsAttribute), true)
                && Endpoint.Contract.Behaviors.Find<StandardFaultsAttribute>() == null)
            {
                Endpoint.Contract.Behaviors.Add(new StandardFaultsAttribute());
            }

            if (Endpoint.Contract.ContractType != typeof(IServiceManager))
            {
                Endpoint.Binding = ApplyBindingConfiguration(Endpoint.Binding, endpointElement.BindingConfiguration, _serviceProvider);
            }
        }

        /// <summary>
        /// The binding with the message encoding (text or binary) and the compression of its
        /// binding configuration (Wcf.Configuration.Config); unchanged when that configuration is unknown.
        /// </summary>
        internal static Binding ApplyBindingConfiguration(Binding binding, string bindingConfigurationName, ServiceProvider serviceProvider)
        {
            BindingConfiguration bindingConfiguration;
            if (string.IsNullOrEmpty(bindingConfigurationName)
                || WcfClientConfiguration.BindingConfigurationCollection == null
                || !WcfClientConfiguration.BindingConfigurationCollection.TryGetValue(bindingConfigurationName, out bindingConfiguration))
            {
                return binding;
            }

            CustomBinding customBinding = new CustomBinding(binding);
            for (int i = customBinding.Elements.Count - 1; i >= 0; i--)
            {
                MessageEncodingBindingElement messageEncoding = customBinding.Elements[i] as MessageEncodingBindingElement;
                if (messageEncoding == null)
                {
                    continue;
                }

                if (messageEncoding is TextMessageEncodingBindingElement text && bindingConfiguration.MessageEncodingType == MessageEncodingType.Binary)
                {
                    var binary = new BinaryMessageEncodingBindingElement();
                    text.ReaderQuotas.CopyTo(binary.ReaderQuotas);
                    messageEncoding = binary;
                }
                else if (messageEncoding is BinaryMessageEncodingBindingElement binary && bindingConfiguration.MessageEncodingType == MessageEncodingType.Text)
                {
                    var newText = new TextMessageEncodingBindingElement();
                    binary.ReaderQuotas.CopyTo(newText.ReaderQuotas);
                    messageEncoding = newText;
                }

                customBinding.Elements[i] = new CompressMessageEncodingBindingElement(messageEncoding, bindingConfiguration.CompressionType, serviceProvider);
                break;
            }

            return customBinding;
        }
    }

    /// <summary>Bindings and behaviours described in a WCF configuration file that is not the process's own.</summary>
    internal static class MappedConfiguration
    {
        /// <summary>A binding of the named kind, with the named configuration of the given file applied.</summary>
        internal static Binding CreateBinding(ServiceModelSectionGroup sectionGroup, string bindingName, string bindingConfiguration)
        {
            BindingCollectionElement bindingCollection = sectionGroup.Bindings.BindingCollections
                .First(collection => string.Equals(collection.BindingName, bindingName, StringComparison.Ordinal));
            Binding binding = (Binding)Activator.CreateInstance(bindingCollection.BindingType);
            IBindingConfigurationElement configuration = bindingCollection.ConfiguredBindings
                .FirstOrDefault(configured => string.Equals(configured.Name, bindingConfiguration, StringComparison.Ordinal));
            if (configuration != null)
            {
                configuration.ApplyConfiguration(binding);
            }

            return binding;
        }

        /// <summary>A behaviour described in a configuration file (the factory method is protected).</summary>
        internal static object CreateBehavior(BehaviorExtensionElement behaviorElement)
        {
            return typeof(BehaviorExtensionElement)
                .GetMethod("CreateBehavior", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(behaviorElement, null);
        }
    }
}
