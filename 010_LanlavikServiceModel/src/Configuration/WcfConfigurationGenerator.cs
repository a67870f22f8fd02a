/*
 * Writes WCF configuration files from the data an IConfigurationReader has loaded.
 * GenerateBindingsBehaviorsConfigFile writes behaviors, bindings and a configuration file holding
 * each binding's compression and encoding types. GenerateClientConfigFile writes one combined
 * client file, while GenerateClientConfigFiles writes a client file and an application config per
 * client deployment. GenerateServiceConfigFile writes the hosted services and the client endpoints
 * they consume, then appends the extended endpoint elements gathered during that pass to the
 * configuration file. That file must already exist whenever there are extended elements to append,
 * so GenerateBindingsBehaviorsConfigFile has to run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.Configuration;

namespace Lanlavik.ServiceModel.Configuration
{
    internal class WcfConfigurationGenerator
    {
        private readonly IConfigurationReader _configurationReader;

        private bool? _GenerateEndpointAddress = null;
        /// <summary>
        /// A value set explicitly wins. Otherwise the setup parameters'
        /// Service.GenerateEndPointAddress is used, where null counts as true, and a missing
        /// Default or Service gives false.
        /// </summary>
        internal bool GenerateEndpointAddress
        {
            get
            {
                if (_GenerateEndpointAddress.HasValue)
                    return _GenerateEndpointAddress.Value;
                else
                    return (SetupParameters.Default != null && SetupParameters.Default.Service != null ? SetupParameters.Default.Service.GenerateEndPointAddress ?? true : false);
            }
            set
            {
                _GenerateEndpointAddress = value;
            }
        }

        #region XmlElement for extended configuration for EndPoint

        #region private fields

        /// <summary>
        /// Handed to every server deployment in GenerateServiceConfigFile to collect extended
        /// endpoint elements. It belongs to the instance and is not cleared between calls.
        /// </summary>
        private List<XmlElement> _extendedEndPointElementList = new List<XmlElement>();

        #endregion

        #endregion

        #region constructor

        public WcfConfigurationGenerator(IConfigurationReader configurationReader)
        {
            if (configurationReader == null) throw new ArgumentNullException("configurationReader");
            _configurationReader = configurationReader;
        }

        #endregion

        public void GenerateBindingsBehaviorsConfigFile(string pathConfig)
        {
            // Each step saves its own file in pathConfig, overwriting any existing file of that
            // name. The configuration file written last is the one that service generation appends
            // to.
            GenerateBehaviorsConfig(pathConfig);
            GenerateBindingConfig(pathConfig);
            GenerateConfigurationConfig(pathConfig);
        }

        public void GenerateClientConfigFile(string pathConfig)
        {
            // CreateXmlDocument to Clients
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlClientsFile = xmlDocument.CreateElement(ConstClass.ItemClient);

            // A single machines list is shared by all client deployments here, unlike
            // GenerateClientConfigFiles, which starts a new list per deployment.
            List<string> machines = new List<string>();
            foreach (DeploymentConfiguration deploymentConfiguration in _configurationReader.DeploymentConfigurationCollection)
            {
                if (deploymentConfiguration is ClientDeployment)
                {
                    ((ClientDeployment)deploymentConfiguration).GenerateEndpointElements(
                        machines,
                        xmlClientsFile,
                        _configurationReader.ApplicationParameterCollection,
                        _configurationReader.ForceNonSecureClientEndpoints);
                }
            }
            xmlDocument.AppendChild(xmlClientsFile);
            // Every client deployment writes into the same root element, so the result is one
            // client file.
            xmlDocument.Save(Path.Combine(pathConfig, ConstClass.FileClient));
        }

        public void GenerateClientConfigFiles(string pathConfig, string serviceTraceFilePath = "", string appConfigFilePath = "")
        {
            foreach (DeploymentConfiguration deploymentConfiguration in _configurationReader.DeploymentConfigurationCollection)
            {
                ClientDeployment clientDeployment = deploymentConfiguration as ClientDeployment;
                if (clientDeployment != null)
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    XmlElement xmlClientsFile = xmlDocument.CreateElement(ConstClass.ItemClient);

                    List<string> machines = new List<string>();
                    clientDeployment.GenerateEndpointElements(machines, xmlClientsFile, _configurationReader.ApplicationParameterCollection, _configurationReader.ForceNonSecureClientEndpoints);
                    xmlDocument.AppendChild(xmlClientsFile);

                    // For deployment "Front" with configuration type "Client", this gives
                    // "Wcf.Client.Front_Client.Config".
                    string clientSpecificWcfServicesFilePath = Path.Combine(pathConfig, string.Format(CultureInfo.InvariantCulture, "Wcf.Client.{0}.Config", clientDeployment.Name + "_" + clientDeployment.ConfigurationType));
                    xmlDocument.Save(clientSpecificWcfServicesFilePath);

                    // create wcf.client.<machine>.AppConfig
                    WcfApplicationConfigFileParams wcfAppConfigParams = WcfConfigurationDeployment.BuildWcfApplicationConfigFileParams(appConfigFilePath, serviceTraceFilePath);
                    // The application config refers to the client file by file name only, without
                    // the folder.
                    wcfAppConfigParams.ClientConfigSourceAttribute = Path.GetFileName(clientSpecificWcfServicesFilePath);

                    WcfConfigurationDeployment.CreateWcfApplicationConfigFile(wcfAppConfigParams, WcfConfiguration.BuildClientSpecificWcfApplicationConfigFilePath(pathConfig, clientDeployment.Name, clientDeployment.ConfigurationType));
                }
            }
        }

        public void GenerateServiceConfigFile(string pathConfig, TypeHost typeHost)
        {
            // Create XmlDocument to Services
            List<string> listEndPoints = new List<string>();  // Pour controle endpoint unique
            List<string> listBehaviors = new List<string>();  // Pour le nettoyage des défauts
            List<string> listBindings = new List<string>();   // Pour le nettoyage des défauts
            List<string> listEndpointToConsume = new List<string>(); //nom des endpoints pour generer client.config
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlServicesFile = xmlDocument.CreateElement(ConstClass.ItemServices);

            // Create XmlDocument to Clients
            XmlDocument xmlClientsForHttpDocument = new XmlDocument();
            XmlElement xmlClientsForHttpFile = xmlClientsForHttpDocument.CreateElement(ConstClass.ItemClient);

            // The four lists and both XML roots are shared across all server deployments, so names
            // recorded by one deployment are seen by the next.
            foreach (DeploymentConfiguration deploymentConfiguration in _configurationReader.DeploymentConfigurationCollection)
            {
                ServerDeployment serverDeployment = deploymentConfiguration as ServerDeployment;
                if (serverDeployment != null)
                {
                    serverDeployment.GenerateEndpointToHost(
                        listEndPoints,
                        xmlServicesFile,
                        _configurationReader.ApplicationParameterCollection,
                        listBehaviors,
                        listBindings,
                        _configurationReader.ServiceBehaviorCollection,
                        typeHost,
                        _extendedEndPointElementList,
                        GenerateEndpointAddress,
                        _configurationReader.ForceNonSecureServiceEndpoints);

                    serverDeployment.GenerateEndpointToConsume(
                        listEndpointToConsume,
                        xmlClientsForHttpFile,
                        _configurationReader.ApplicationParameterCollection,
                        typeHost);
                }
            }
            // Save XmlDocument Services
            xmlDocument.AppendChild(xmlServicesFile);
            // Hosted services and consumed client endpoints are saved as two separate files.
            xmlDocument.Save(Path.Combine(pathConfig, ConstClass.FileService));

            // Save XmlDocument Clients
            xmlClientsForHttpDocument.AppendChild(xmlClientsForHttpFile);
            xmlClientsForHttpDocument.Save(Path.Combine(pathConfig, ConstClass.FileConsume));

            // Runs after both saves, using the extended elements gathered by the loop above.
            AppendExtendedInformationsToConfigurationConfigFile(pathConfig);
        }

        private void GenerateBindingConfig(string pathConfig)
        {
            // Create XmlDocument
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlRootFile = xmlDocument.CreateElement(ConstClass.ItemBindings);
            xmlDocument.AppendChild(xmlRootFile);

            // Each application parameter appends its bindings under the same root element.
            foreach (ApplicationParameter applicationParameter in _configurationReader.ApplicationParameterCollection.Values)
            {
                applicationParameter.GenerateBindingConfig(xmlRootFile);
            }

            // sauvegarde du fichier de bindings
            xmlDocument.Save(Path.Combine(pathConfig, ConstClass.FileBindings));
        }

        private void GenerateBehaviorsConfig(string pathConfig)
        {
            // Create XmlDocument and root XmlElement
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlRootFile = xmlDocument.CreateElement(ConstClass.ItemBehaviors);
            xmlDocument.AppendChild(xmlRootFile);

            foreach (ApplicationParameter applicationParameter in _configurationReader.ApplicationParameterCollection.Values)
            {
                applicationParameter.GenerateEndPointBehaviorsConfig(xmlRootFile);
            }

            // Application parameters may already have created the service behaviors element; it is
            // created only if missing.
            XmlNode node = xmlRootFile.SelectSingleNode(ConstClass.ItemServiceBehaviors);
            if (node == null)
            {
                node = xmlRootFile.OwnerDocument.CreateElement(ConstClass.ItemServiceBehaviors);
                xmlRootFile.AppendChild(node);
            }

            // Appends, as raw XML text, the full inner XML of the parent of the first service
            // behavior's node, so every sibling behavior comes along. The collection must not be
            // empty, or First throws.
            node.InnerXml += _configurationReader.ServiceBehaviorCollection.First().Value.Node.ParentNode.InnerXml;

            xmlDocument.Save(Path.Combine(pathConfig, ConstClass.FileBehaviors));
        }

        private void GenerateConfigurationConfig(string pathConfig)
        {
            // créé le XmlDocument final
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlRootFile = xmlDocument.CreateElement(ConstClass.ItemWcfConfiguration);
            xmlDocument.AppendChild(xmlRootFile);

            XmlElement xmlConfig = xmlDocument.CreateElement(ConstClass.ItemBindingConfiguration);
            xmlRootFile.AppendChild(xmlConfig);

            // ajoute les elements
            foreach (string key in _configurationReader.ApplicationParameterCollection.Keys)
            {
                // One binding element is written per application parameter key, carrying its name
                // plus the compression and message encoding enum names.
                XmlElement xmlBinding = xmlDocument.CreateElement(ConstClass.ItemBinding);

                XmlAttribute xmlNom = xmlDocument.CreateAttribute(ConstClass.AttributeName);
                xmlNom.Value = key;
                xmlBinding.Attributes.Append(xmlNom);

                XmlAttribute xmlValCompress = xmlDocument.CreateAttribute(ConstClass.AttributeCompressionType);
                xmlValCompress.Value = _configurationReader.ApplicationParameterCollection[key].CompressionType.ToString();
                xmlBinding.Attributes.Append(xmlValCompress);

                XmlAttribute xmlValMessage = xmlDocument.CreateAttribute(ConstClass.AttributeMessageEncodingType);
                xmlValMessage.Value = _configurationReader.ApplicationParameterCollection[key].MessageEncodingType.ToString();
                xmlBinding.Attributes.Append(xmlValMessage);

                xmlConfig.AppendChild(xmlBinding);
            }

            xmlDocument.Save(Path.Combine(pathConfig, ConstClass.FileConfigurationConfig));
        }

        private void AppendExtendedInformationsToConfigurationConfigFile(string configDestinationPath)
        {
            if (_extendedEndPointElementList != null)
            {
                string configFilePath = Path.Combine(configDestinationPath, ConstClass.FileConfigurationConfig);

                // A missing file is an error only when there are extended elements to write; with
                // none, the method simply returns.
                if (!File.Exists(configFilePath))
                {
                    if (_extendedEndPointElementList.Any())
                    {
                        throw new InvalidOperationException("Le fichier \"Configuration.Config\" devrait être créé avant l'appel à cette méthode.");
                    }

                    return;
                }

                // The file is reloaded from disk, and every call appends a new extended endpoints
                // element, even an empty one.
                XmlDocument xmlDoc = ConfigurationReader.LoadXmlConfigFile(configFilePath);

                XmlElement endpointsNode = xmlDoc.CreateElement(ConstClass.ItemExtendedEndpoints);

                foreach (XmlElement endpointElement in _extendedEndPointElementList)
                {
                    // ImportNode is required because the collected elements belong to other
                    // XmlDocument instances.
                    XmlNode importedElement = xmlDoc.ImportNode(endpointElement, true);
                    endpointsNode.AppendChild(importedElement);
                }

                xmlDoc.DocumentElement.AppendChild(endpointsNode);

                xmlDoc.Save(configFilePath);
            }
        }
    }
}
