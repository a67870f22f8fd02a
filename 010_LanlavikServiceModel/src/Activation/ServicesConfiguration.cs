using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Lanlavik.Reflection;
using Lanlavik.ServiceModel.Activation.Configuration;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;

namespace Lanlavik.ServiceModel.Activation
{
    /// <summary>
    /// The services to host, read from the deployed Wcf.Services.Config: one ServiceParameter per
    /// &lt;service&gt;, one ServiceEndPoint per &lt;endpoint&gt;, keyed by address.
    /// </summary>
    internal class ServicesConfiguration
    {
        private readonly Dictionary<string, ServiceParameter> _serviceParameterCollection = new Dictionary<string, ServiceParameter>();

        public Dictionary<string, ServiceParameter> ServiceParameterCollection
        {
            get { return _serviceParameterCollection; }
        }

        /// <summary>
        /// Loads the deployed services configuration; the implementation assemblies that it names
        /// and that are not loaded yet are loaded from <paramref name="implementationPath"/>.
        /// </summary>
        public void LoadConfiguration(string implementationPath)
        {
            _serviceParameterCollection.Clear();
            RegisterStandardServices();
            bool installationPhase = false;
            LoadConfigurationFromWcfFile(_serviceParameterCollection, ref installationPhase);

            foreach (ServiceParameter serviceParameter in _serviceParameterCollection.Values)
            {
                LoadImplementationAssembly(serviceParameter.AlmostFullName, implementationPath);
            }
        }

        public ServiceParameter FindService(string address)
        {
            return _serviceParameterCollection.Values.FirstOrDefault(service =>
                service.ServiceEndPointCollection.Keys.Any(key => string.Equals(key, address, StringComparison.OrdinalIgnoreCase)));
        }

        public bool HasAnyServiceToHost()
        {
            return _serviceParameterCollection.Values.Any(service => service.ServiceEndPointCollection.Values.Any(endPoint => !endPoint.Persistent));
        }

        /// <summary>
        /// Loads (or generates) the proxy and stub assemblies of the loaded standard contract
        /// assemblies, so that the stub types hosted for standard contracts can be found by name.
        /// </summary>
        public static void RegisterStandardServices()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || string.IsNullOrEmpty(assembly.Location) || !StandardContractsAndServicesHelper.IsContractAssembly(assembly))
                {
                    continue;
                }

                _ = new StandardContractsAssembly(assembly.Location).ProxyAssembly;
            }
        }

        /// <summary>
        /// Reads Wcf.Services.Config from the deployed service parameters folder into
        /// <paramref name="serviceParameters"/>. During an installation the file may not exist
        /// yet: nothing is read then; otherwise its absence is an error.
        /// </summary>
        public static void LoadConfigurationFromWcfFile(Dictionary<string, ServiceParameter> serviceParameters, ref bool installationPhase)
        {
            string fileName = Path.Combine(WcfConfigurationDeployment.WcfServiceParamsDirectory, ConstClass.FileService);
            if (!File.Exists(fileName))
            {
                if (installationPhase)
                {
                    return;
                }

                throw new FileNotFoundException("Wcf.Services.Config not found.", fileName);
            }

            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            foreach (XmlElement serviceElement in document.DocumentElement.SelectNodes(ConstClass.ItemService).OfType<XmlElement>())
            {
                string implementationType = serviceElement.GetAttribute(ConstClass.AttributeName);
                ServiceParameter serviceParameter;
                if (!serviceParameters.TryGetValue(implementationType, out serviceParameter))
                {
                    serviceParameter = new ServiceParameter
                    {
                        ImplementationType = implementationType,
                        AlmostFullName = GetAlmostFullName(implementationType),
                    };
                    serviceParameters.Add(implementationType, serviceParameter);
                }

                foreach (XmlElement endpointElement in serviceElement.SelectNodes(ConstClass.ItemEndpoint).OfType<XmlElement>())
                {
                    string address = endpointElement.GetAttribute(ConstClass.AttributeAddress);
                    var serviceEndPoint = new ServiceEndPoint(
                        address,
                        endpointElement.GetAttribute(ConstClass.AttributeContract),
                        endpointElement.GetAttribute(ConstClass.AttributeBinding),
                        endpointElement.GetAttribute(ConstClass.AttributeBindingConfiguration),
                        ConfigHelper.IsPersistentService(endpointElement.GetAttribute(ConstClass.AttributeName)));
                    serviceParameter.ServiceEndPointCollection[address] = serviceEndPoint;
                }
            }

            installationPhase = false;
        }

        /// <summary>The implementation type with its assembly, as registered by the [AssemblyServices] scan; else the name itself.</summary>
        private static string GetAlmostFullName(string implementationType)
        {
            RegisterClassInfo registered = (AssemblyServicesAttribute.RegisterServicesList ?? new List<RegisterClassInfo>())
                .FirstOrDefault(item => string.Equals(item.FullNameType, implementationType, StringComparison.Ordinal));
            return registered.AlmostFullNameType ?? implementationType;
        }

        private static void LoadImplementationAssembly(string almostFullName, string implementationPath)
        {
            string assemblyName = AssemblyUtils.GetAssemblyNameFromAlmostFullName(almostFullName);
            if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(implementationPath)
                || AppDomain.CurrentDomain.GetAssemblies().Any(assembly => assembly.GetName().Name == assemblyName))
            {
                return;
            }

            string assemblyFile = Path.Combine(implementationPath, assemblyName + ".dll");
            if (File.Exists(assemblyFile))
            {
                Assembly.LoadFrom(assemblyFile);
            }
        }
    }
}
