/*
 * Hosts a WCF service whose endpoints and behaviours come from a mapped configuration file in the
 * WCF service parameters directory rather than from the process configuration. During
 * ApplyConfiguration the file is opened once per path and cached, the matching service element is
 * filtered by the static FilterBinding, IgnoredBindings and IgnoredHost settings, and each
 * endpoint left is added with its binding and behaviours built from that same file. Each endpoint
 * is then rebuilt as a CustomBinding whose message encoder may be switched between text and binary
 * and is then wrapped in a compressing encoder, as the client binding configuration of the same
 * name says. A stopwatch started at construction, compared with twice the endpoint send timeouts,
 * tells callers when the host may be closed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Text.RegularExpressions;
using Lanlavik.Security;
using Lanlavik.ServiceModel.Dispatcher;
using Lanlavik.ServiceModel.Runtime;
using Lanlavik.ServiceModel.Compression;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;

namespace Lanlavik.ServiceModel.Activation
{
    internal class CustomServiceHost : ServiceHost
    {
        internal int PendingOperationCount { get; set; }

        public Stopwatch Chrono
        {
            get
            {
                return _chrono;
            }
        }

        /// <summary>
        /// When set, RemoveIgnoredEndpoints keeps only endpoints whose binding name equals this
        /// value, ignoring case; null or empty keeps them all. Static, so it applies to every host
        /// built afterwards in the process.
        /// </summary>
        internal static string FilterBinding;

        /// <summary>
        /// Regular expressions tested against each endpoint's binding name; a match with any of
        /// them removes the endpoint. Shared by every host in the process.
        /// </summary>
        internal static readonly List<string> IgnoredBindings = new List<string>();
        /// <summary>
        /// URI authorities whose endpoints are removed, compared as exact strings with
        /// List.Contains; shared by every host in the process.
        /// </summary>
        internal static readonly List<string> IgnoredHost = new List<string>();
        /// <summary>
        /// Endpoint elements from the mapped file keyed by endpoint name, first one kept on
        /// duplicates. ApplyConfiguration reads each non-manager endpoint's binding configuration
        /// name from here, so its name must be present or the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        readonly Dictionary<string, ServiceEndpointElement> _endpointElementsByName = new Dictionary<string, ServiceEndpointElement>();
        /// <summary>
        /// Cache for MaxDelayUnloadServiceInSeconds; null until the first read, then fixed, so
        /// endpoints added later are not counted.
        /// </summary>
        int? _maxDelayUnloadServiceInSeconds = null;
        /// <summary>
        /// Opened configurations keyed by file path with the default ordinal string comparison,
        /// shared by all hosts; this class never removes an entry, so each path is read from disk
        /// once per process.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, System.Configuration.Configuration> _serviceConfigurationList = new System.Collections.Concurrent.ConcurrentDictionary<string, System.Configuration.Configuration>();
        /// <summary>
        /// Serialises the open-and-store step in GetConfiguration so two threads missing the cache
        /// together open the file only once.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Folds each endpoint's SendTimeout, rounded to whole seconds, into the cached value
        /// through Lanlavik.Math.Max starting from 0, then doubles it on every read; a folded value
        /// of 90 returns 180, and no endpoints return 0.
        /// </summary>
        internal int MaxDelayUnloadServiceInSeconds
        {
            get
            {
                if (!_maxDelayUnloadServiceInSeconds.HasValue)
                {
                    _maxDelayUnloadServiceInSeconds = 0;
                    foreach (ServiceEndpoint serviceEndPoint in Description.Endpoints)
                    {
                        // Convert.ToInt32 on a double rounds to the nearest integer, so a 29.6 s
                        // timeout counts as 30.
                        _maxDelayUnloadServiceInSeconds = Lanlavik.Math.Max(Convert.ToInt32(serviceEndPoint.Binding.SendTimeout.TotalSeconds), _maxDelayUnloadServiceInSeconds.Value);
                    }
                }
                return _maxDelayUnloadServiceInSeconds.Value * 2;
            }
        }

        /// <summary>
        /// Strictly greater than the delay: with a 180 s delay the host can close from just past
        /// 180 s of age, and even a 0 delay needs some elapsed time.
        /// </summary>
        public bool CanClose
        {
            get
            {
                return Chrono.Elapsed.TotalSeconds > MaxDelayUnloadServiceInSeconds;
            }
        }

        /// <summary>
        /// Started in both constructors and never reset here, so it measures the host's age.
        /// </summary>
        readonly Stopwatch _chrono = new Stopwatch();

        public CustomServiceHost(object singletonInstance, params Uri[] baseAddresses)
            : base(singletonInstance, baseAddresses)
        {
            // Start timing first so CanClose counts from construction.
            _chrono.Start();
            if (singletonInstance != null)
            {
                AttachServiceBaseBehavior(singletonInstance.GetType());
            }
        }

        public CustomServiceHost(Type serviceType, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses)
        {
            _chrono.Start();
            AttachServiceBaseBehavior(serviceType);
        }

        void AttachServiceBaseBehavior(Type serviceType)
        {
            // Attach the custom service base behavior if the service inherits
            // from ServiceBase
            Type serviceBaseType = typeof(ServiceBase);
            // IsSubclassOf is false for ServiceBase itself, so only derived service types get the
            // extra behaviour.
            if (serviceType.IsSubclassOf(serviceBaseType))
            {
                Description.Behaviors.Add(new ServiceBaseServiceBehavior());

                // Determine if the service class or one of its base classes up to
                // ServiceBase has the ServiceBehaviorAttribute applied. If so, this
                // is an indication that the default service behavior set by ServiceBase
                // should NOT be overridden.
                bool defaultProperties = true;
                Type type = serviceType;
                // serviceType strictly derives from ServiceBase, so this walk reaches ServiceBase
                // before BaseType could return null.
                while (type != serviceBaseType)
                {
                    if (type.GetCustomAttributes(false).OfType<ServiceBehaviorAttribute>().Any())
                    {
                        defaultProperties = false;
                        break;
                    }
                    type = type.BaseType;
                }

                // ServiceHost places a ServiceBehaviorAttribute in the description even when no
                // class declares one; only when none in the chain does are its defaults replaced
                // with per-call, single-threaded, no synchronization context.
                ServiceBehaviorAttribute attribute = Description.Behaviors.Find<ServiceBehaviorAttribute>();

                if (attribute != null && defaultProperties)
                {
                    attribute.InstanceContextMode = InstanceContextMode.PerCall;
                    attribute.ConcurrencyMode = ConcurrencyMode.Single;
                    attribute.UseSynchronizationContext = false;
                }
            }
        }

        /// <summary>
        /// Replaces the base loading from the process configuration with the mapped file, then
        /// reworks every endpoint, including any already in the description.
        /// </summary>
        protected override void ApplyConfiguration()
        {
            LoadConfigFromCustomLocation(Path.Combine(WcfConfigurationDeployment.WcfServiceParamsDirectory, ConstClass.FileHostConfig));

            // One behaviour instance, with one security context, is attached to every endpoint of
            // this host.
            ServerEndpointBehavior serverEndpointBehavior = new ServerEndpointBehavior();
            serverEndpointBehavior.ServiceEndpointsSecurityContext = new ServiceEndpointsSecurityContext();

            // Iterates a snapshot of the endpoint list.
            foreach (ServiceEndpoint endpoint in this.Description.Endpoints.ToArray())
            {
                // Service manager endpoints get a 20-day receive timeout and, through the test
                // inside the loop below, keep their encoder unchanged.
                if (string.CompareOrdinal(endpoint.Contract.ContractType.FullName, typeof(IServiceManager).FullName) == 0)
                {
                    endpoint.Binding.ReceiveTimeout = new TimeSpan(20, 0, 0, 0);
                }

                // Every contract is set to no message signing or encryption.
                endpoint.Contract.ProtectionLevel = ProtectionLevel.None;
                // Copies the binding's element stack into a CustomBinding so single elements can
                // be swapped.
                CustomBinding customBinding = new CustomBinding(endpoint.Binding);

                // Walks from the last element backwards and stops at the first message encoder
                // found, so only one encoder per binding is replaced.
                for (int i = customBinding.Elements.Count - 1; i >= 0; i--)
                {
                    if (string.CompareOrdinal(endpoint.Contract.ContractType.FullName, typeof(IServiceManager).FullName) != 0)
                    {
                        // Endpoint name gives the binding configuration name from the mapped file,
                        // which selects the client-side BindingConfiguration holding encoding and
                        // compression settings.
                        string bindingConfigurationName = _endpointElementsByName[endpoint.Name].BindingConfiguration;
                        BindingConfiguration bindingConfiguration = WcfClientConfiguration.BindingConfigurationCollection[bindingConfigurationName];

                        // Default keeps whatever encoder the binding already had.
                        if (bindingConfiguration.MessageEncodingType != MessageEncodingType.Default)
                        {
                            // Text becomes binary; the reader quotas are copied so size and depth
                            // limits carry over to the new encoder.
                            if (customBinding.Elements[i] as TextMessageEncodingBindingElement != null && bindingConfiguration.MessageEncodingType == MessageEncodingType.Binary)
                            {
                                BinaryMessageEncodingBindingElement newBinaryMessageEncoding = new BinaryMessageEncodingBindingElement();

                                (customBinding.Elements[i] as TextMessageEncodingBindingElement).ReaderQuotas.CopyTo(newBinaryMessageEncoding.ReaderQuotas);
                                customBinding.Elements[i] = newBinaryMessageEncoding;
                            }
                            else if (customBinding.Elements[i] as BinaryMessageEncodingBindingElement != null && bindingConfiguration.MessageEncodingType == MessageEncodingType.Text)
                            {
                                TextMessageEncodingBindingElement newTextMessageEncoding = new TextMessageEncodingBindingElement();

                                (customBinding.Elements[i] as BinaryMessageEncodingBindingElement).ReaderQuotas.CopyTo(newTextMessageEncoding.ReaderQuotas);
                                customBinding.Elements[i] = newTextMessageEncoding;
                            }
                        }

                        // Reads element i again after any swap, so the compressing wrapper takes
                        // the switched encoder.
                        MessageEncodingBindingElement messageEncoding = customBinding.Elements[i] as MessageEncodingBindingElement;
                        if (messageEncoding != null)
                        {
                            CompressionType compressionType = bindingConfiguration.CompressionType;
                            CompressMessageEncodingBindingElement newMessage = new CompressMessageEncodingBindingElement(messageEncoding, compressionType, null);

                            customBinding.Elements[i] = newMessage;
                            break;
                        }
                    }
                }
                // Assigning the custom binding replaces the configured one, so the encoder changes
                // take effect.
                endpoint.Binding = customBinding;
                endpoint.Behaviors.Add(serverEndpointBehavior);
                foreach (OperationDescription operation in endpoint.Contract.Operations)
                {
                    // Every operation of every contract goes through
                    // AnonymousAccessAttribute.AddOperationBehavior.
                    AnonymousAccessAttribute.AddOperationBehavior(operation);
                }
            }
        }

        /// <summary>
        /// Double-checked cache: a lock-free lookup first, then a second lookup under the lock
        /// before opening, so concurrent first calls for one path share one Configuration object.
        /// </summary>
        public static System.Configuration.Configuration GetConfiguration(string fileName)
        {
            System.Configuration.Configuration serviceConfiguration;
            if (!_serviceConfigurationList.TryGetValue(fileName, out serviceConfiguration))
            {
                lock (_lock)
                {
                    if (!_serviceConfigurationList.TryGetValue(fileName, out serviceConfiguration))
                    {
                        ExeConfigurationFileMap m_ExeConfigFilename = new ExeConfigurationFileMap();
                        m_ExeConfigFilename.ExeConfigFilename = fileName;
                        _serviceConfigurationList[fileName] = ConfigurationManager.OpenMappedExeConfiguration(m_ExeConfigFilename, ConfigurationUserLevel.None);
                        serviceConfiguration = _serviceConfigurationList[fileName];
                    }
                }
            }
            return serviceConfiguration;
        }

        private void LoadConfigFromCustomLocation(string configFileName)
        {
            // The returned configuration is shared through the cache, so the endpoint removals
            // below change it for later hosts reading the same file.
            System.Configuration.Configuration configuration = GetConfiguration(configFileName);
            ServiceModelSectionGroup serviceModelSectionGroup = ServiceModelSectionGroup.GetSectionGroup(configuration);
            // Mono leaves ConfigurationName empty while the description is applied; the service
            // type's full name is the default configuration name on both runtimes.
            string configurationName = string.IsNullOrEmpty(Description.ConfigurationName) ? Description.ServiceType.FullName : Description.ConfigurationName;
            // Lookup ignores case and takes the first matching service element.
            ServiceElement serviceElement = GetServiceElement(serviceModelSectionGroup.Services.Services, configurationName);
            if (serviceElement == null)
            {
                throw new ArgumentException("Erreur lors du chargement de la configuration des services par l’hébergeur. ServiceElement '" + configurationName + "' non trouvé dans la configuration chargée depuis '" + configFileName + "'.");
            }
            // Filtering happens before indexing and adding endpoints, so removed endpoints are
            // never added to the host.
            RemoveIgnoredEndpoints(serviceElement);
            foreach (ServiceEndpointElement serviceEndpointElement in serviceElement.Endpoints)
            {
                if (!_endpointElementsByName.ContainsKey(serviceEndpointElement.Name))
                {
                    _endpointElementsByName.Add(serviceEndpointElement.Name, serviceEndpointElement);
                }
            }
            // Adds the endpoints and behaviours only after the name index is complete.
            LoadConfigurationSection(serviceModelSectionGroup, serviceElement);
        }

        /// <summary>
        /// Adds the endpoints and behaviours of the service element. ServiceHostBase.LoadConfigurationSection
        /// does this on .NET, but Mono looks the binding and behaviour configuration names up in the
        /// process's own .exe.config instead of the mapped file; applied here, both runtimes read them
        /// from the mapped file.
        /// </summary>
        private void LoadConfigurationSection(ServiceModelSectionGroup serviceModelSectionGroup, ServiceElement serviceElement)
        {
            foreach (ServiceEndpointElement endpointElement in serviceElement.Endpoints)
            {
                Binding binding = MappedConfiguration.CreateBinding(serviceModelSectionGroup, endpointElement.Binding, endpointElement.BindingConfiguration);
                ServiceEndpoint endpoint = AddServiceEndpoint(endpointElement.Contract, binding, endpointElement.Address);
                // Carries the configured name over so ApplyConfiguration can find this endpoint in
                // _endpointElementsByName.
                endpoint.Name = endpointElement.Name;
                if (!string.IsNullOrEmpty(endpointElement.BehaviorConfiguration))
                {
                    foreach (BehaviorExtensionElement behaviorElement in serviceModelSectionGroup.Behaviors.EndpointBehaviors[endpointElement.BehaviorConfiguration])
                    {
                        endpoint.Behaviors.Add((IEndpointBehavior)MappedConfiguration.CreateBehavior(behaviorElement));
                    }
                }
            }

            if (!string.IsNullOrEmpty(serviceElement.BehaviorConfiguration))
            {
                foreach (BehaviorExtensionElement behaviorElement in serviceModelSectionGroup.Behaviors.ServiceBehaviors[serviceElement.BehaviorConfiguration])
                {
                    IServiceBehavior behavior = (IServiceBehavior)MappedConfiguration.CreateBehavior(behaviorElement);
                    // Description.Behaviors is keyed by type and rejects a second behaviour of the
                    // same type, so any existing one is removed and the file's version replaces
                    // it.
                    foreach (IServiceBehavior sameKind in Description.Behaviors.Where(existing => existing.GetType() == behavior.GetType()).ToList())
                    {
                        Description.Behaviors.Remove(sameKind);
                    }
                    Description.Behaviors.Add(behavior);
                }
            }
        }

        /// <summary>
        /// Linear, case-insensitive scan returning the first match, or null when none matches.
        /// </summary>
        private static ServiceElement GetServiceElement(ServiceElementCollection services, string elementName)
        {
            foreach (ServiceElement service in services)
            {
                if (service.Name.Equals(elementName, StringComparison.OrdinalIgnoreCase))
                {
                    return service;
                }
            }
            return null;
        }

        /// <summary>
        /// Applies three filters in turn: FilterBinding, then IgnoredBindings, then IgnoredHost.
        /// Each collects its matches first and removes them afterwards, since removing while
        /// enumerating the collection would break the loop.
        /// </summary>
        private static void RemoveIgnoredEndpoints(ServiceElement serviceElement)

        {
            string currentAssemblyPath = FilterBinding;
            if (!string.IsNullOrEmpty(currentAssemblyPath))
            {
                List<ServiceEndpointElement> notAllowedElements = new List<ServiceEndpointElement>();
                foreach (ServiceEndpointElement serviceEndpointElement in serviceElement.Endpoints)
                {
                    // Endpoints whose binding name differs from FilterBinding are dropped; the
                    // comparison ignores case.
                    if (!serviceEndpointElement.Binding.Equals(currentAssemblyPath, StringComparison.OrdinalIgnoreCase))
                    {
                        notAllowedElements.Add(serviceEndpointElement);
                    }
                }
                foreach (ServiceEndpointElement serviceEndpointElement in notAllowedElements)
                {
                    serviceElement.Endpoints.Remove(serviceEndpointElement);
                }
            }

            List<string> bindingElements = IgnoredBindings;
            if (bindingElements != null && bindingElements.Any())
            {
                List<ServiceEndpointElement> notAllowedBindings = new List<ServiceEndpointElement>();
                foreach (ServiceEndpointElement serviceEndpointElement in serviceElement.Endpoints)
                {
                    // Regex.IsMatch is unanchored and case-sensitive, so the pattern "Http"
                    // removes both basicHttpBinding and wsHttpBinding endpoints.
                    if (bindingElements.Any(pattern => Regex.IsMatch(serviceEndpointElement.Binding, pattern)))
                    {
                        notAllowedBindings.Add(serviceEndpointElement);
                    }
                }
                foreach (ServiceEndpointElement serviceEndpointElement in notAllowedBindings)
                {
                    serviceElement.Endpoints.Remove(serviceEndpointElement);
                }
            }

            List<string> hosts = IgnoredHost;
            // IgnoredHost is initialised read-only, so unlike IgnoredBindings it needs no null
            // test.
            if (hosts.Any())
            {
                List<ServiceEndpointElement> notAllowedHosts = new List<ServiceEndpointElement>();
                foreach (ServiceEndpointElement serviceEndpointElement in serviceElement.Endpoints)
                {
                    if (hosts.Contains(serviceEndpointElement.Address.Authority))
                    {
                        notAllowedHosts.Add(serviceEndpointElement);
                    }
                }
                foreach (ServiceEndpointElement serviceEndpointElement in notAllowedHosts)
                {
                    serviceElement.Endpoints.Remove(serviceEndpointElement);
                }
            }
        }
    }
}
