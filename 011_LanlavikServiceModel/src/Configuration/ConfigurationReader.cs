/*
 * Builds the service model's deployment picture from three XML files: a setup file, an application
 * file and a framework file. LoadConfig sets the order. The setup pass also loads the application
 * file, merges its include files into it in memory and keeps its root element. The framework pass
 * then collects base parameters and service behaviors, and the application pass builds parameters
 * and service groups from both earlier results. Every file goes through LoadXmlConfigFile, which
 * strips namespace declarations and comments so that plain XPath names and ChildNodes loops work.
 * Environment variables can replace a setup file's default machine addresses for each
 * configuration.
 */
namespace Lanlavik.ServiceModel.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Lanlavik.IO;
    using Lanlavik.ServiceModel.Compression;
    using Lanlavik.ServiceModel.Configuration;
    using Lanlavik.ServiceModel.Configuration.Internal;

    internal class ConfigurationReader : IConfigurationReader
    {
        /// <summary>
        /// Protocol given to a contract when neither the contract nor its service group carries a
        /// protocol type that parses; the constructor sets it to WCF.
        /// </summary>
        private ProtocolType _defaultProtocolType;
        /// <summary>
        /// Name attribute of the application file's root, set by LoadSetupConfig; each deployment
        /// group's application attribute is compared with it to decide whether that group is
        /// third-party.
        /// </summary>
        private string _applicationName = string.Empty;
        /// <summary>
        /// Copied only onto deployment groups whose application attribute equals the application
        /// name with the same case; it stays empty when the root attribute is missing or blank.
        /// </summary>
        private string _extendedName = string.Empty;
        /// <summary>
        /// Root of the application document after include merging. LoadApplicationConfig,
        /// GenerateDeployGroup and FoundDefaultParameter all search it, so LoadSetupConfig must run
        /// before any of them.
        /// </summary>
        private XmlElement _applicationsConfig;
        private readonly string _setupInstall = string.Empty;
        private readonly string _applicationInstall = string.Empty;
        private readonly string _frameworkInstall = string.Empty;

        /// <summary>
        /// Stays null until LoadSetupConfig runs, and also stays null when the application file has
        /// no includes element.
        /// </summary>
        private List<IncludeRef> _pathIncludeFiles;
        /// <summary>
        /// Holds every client deployment in setup-file order, followed by every server deployment.
        /// </summary>
        private readonly List<DeploymentConfiguration> _deploymentConfigurationCollection = new List<DeploymentConfiguration>();
        /// <summary>
        /// Keyed by behavior name; a repeated name in the framework file makes Dictionary.Add
        /// throw.
        /// </summary>
        private readonly Dictionary<string, ServiceBehavior> _serviceBehaviorCollection = new Dictionary<string, ServiceBehavior>();
        private readonly Dictionary<string, ApplicationParameter> _applicationParameterCollection = new Dictionary<string, ApplicationParameter>();

        /// <summary>
        /// Null means "not set here", so the property falls back to the global setup parameters; a
        /// value assigned through the setter always wins.
        /// </summary>
        private bool? _forceNonSecureServiceEndpoint;
        private bool? _forceNonSecureClientEndpoint;

        /// <summary>
        /// Only stores the three file paths. Nothing is read until LoadConfig runs.
        /// </summary>
        public ConfigurationReader(string setupInstall, string applicationInstall, string frameworkInstall)
        {
            this._setupInstall = setupInstall;
            this._applicationInstall = applicationInstall;
            this._frameworkInstall = frameworkInstall;
            this._defaultProtocolType = ProtocolType.WCF;
        }

        public ProtocolType DefaultProtocolType
        {
            get
            {
                return this._defaultProtocolType;
            }
            set
            {
                this._defaultProtocolType = value;
            }
        }

        public List<IncludeRef> PathIncludeFiles
        {
            get { return this._pathIncludeFiles; }
        }

        public List<DeploymentConfiguration> DeploymentConfigurationCollection
        {
            get { return this._deploymentConfigurationCollection; }
        }

        /// <summary>
        /// Interface view that returns the same list the public property exposes.
        /// </summary>
        IEnumerable<DeploymentConfiguration> IConfigurationReader.DeploymentConfigurationCollection
        {
            get { return this.DeploymentConfigurationCollection; }
        }

        public Dictionary<string, ServiceBehavior> ServiceBehaviorCollection
        {
            get { return this._serviceBehaviorCollection; }
        }

        public Dictionary<string, ApplicationParameter> ApplicationParameterCollection
        {
            get { return this._applicationParameterCollection; }
        }

        public bool ForceNonSecureServiceEndpoints
        {
            get
            {
                // Read on each access rather than cached, so a change in the global setup
                // parameters shows up whenever no local value was set.
                if (this._forceNonSecureServiceEndpoint.HasValue)
                {
                    return this._forceNonSecureServiceEndpoint.Value;
                }
                else
                {
                    // Any null link in the chain (no default instance, no Service section) ends in
                    // false.
                    return Lanlavik.Configuration.SetupParameters.Default?.Service?.ForceNonSecureServiceEndpoints ?? false;
                }
            }

            set
            {
                this._forceNonSecureServiceEndpoint = value;
            }
        }

        public bool ForceNonSecureClientEndpoints
        {
            get
            {
                if (this._forceNonSecureClientEndpoint.HasValue)
                {
                    return this._forceNonSecureClientEndpoint.Value;
                }
                else
                {
                    // Uses the same fallback rule as the service flag, but reads the Client
                    // section instead.
                    return Lanlavik.Configuration.SetupParameters.Default?.Client?.ForceNonSecureClientEndpoints ?? false;
                }
            }

            set
            {
                this._forceNonSecureClientEndpoint = value;
            }
        }

        /// <summary>
        /// The order is fixed. The framework pass produces the base parameters the application pass
        /// needs. The application pass reads the deployment collection and _applicationsConfig that
        /// the setup pass fills.
        /// </summary>
        public void LoadConfig()
        {
            this.LoadSetupConfig();
            // The base parameters are not kept on the instance; they only live long enough to be
            // handed to LoadApplicationConfig.
            this.LoadFrameworkConfig(out Dictionary<string, BaseParameter> baseParametercollection);
            this.LoadApplicationConfig(baseParametercollection);
        }

        /// <summary>
        /// Reads both the setup and application files. For each clientConfiguration and each
        /// serverConfiguration element in the setup file, it builds a deployment, fills its groups
        /// from the matching application configuration, and appends it to
        /// DeploymentConfigurationCollection.
        /// </summary>
        private void LoadSetupConfig()
        {
            XmlDocument setupConfig = LoadXmlConfigFile(this._setupInstall);
            XmlDocument applicationConfig = LoadXmlConfigFile(this._applicationInstall);

            // The root must carry the name attribute; reading Value on a missing attribute throws
            // NullReferenceException.
            this._applicationName = applicationConfig.DocumentElement.Attributes[ConstClass.AttributeName].Value;
            if (applicationConfig.DocumentElement.Attributes[ConstClass.AttributeExtendedName] != null && !string.IsNullOrWhiteSpace(applicationConfig.DocumentElement.Attributes[ConstClass.AttributeExtendedName].Value))
            {
                this._extendedName = applicationConfig.DocumentElement.Attributes[ConstClass.AttributeExtendedName].Value;
            }

            // The version is required. It is stamped on every deployment group built below, unless
            // a group's own version attribute replaces it later.
            if (applicationConfig.DocumentElement.Attributes[ConstClass.AttributeVersion] == null)
            {
                throw new ConfigurationVersionException(ConstClass.MessageConfigurationVersionException);
            }

            string applicationVersion = applicationConfig.DocumentElement.Attributes[ConstClass.AttributeVersion].Value;

            // Includes are merged before the root is stored and before the configuration maps are
            // built, so configurations that come from included files are found by name and type.
            this._pathIncludeFiles = TreatmentIncludesInApplicationConfig(applicationConfig, this._applicationInstall, this._applicationName);

            this._applicationsConfig = applicationConfig.DocumentElement;

            XmlNodeList setupNodeList = setupConfig.DocumentElement.SelectNodes(".//" + ConstClass.ItemClientConfiguration);

            if (setupNodeList != null)
            {
                string xPathNodeClientConfigurationName = BuildXPath(ConstClass.ItemApplication, ConstClass.ItemDeployment, ConstClass.ItemConfigurations, ConstClass.ItemClientConfigurations);
                // The map is keyed by name and type joined with an underscore. It is built once
                // and shared by every client setup node in the loop.
                Dictionary<string, XmlNode> clientConfigurationList = GetConfigurationsList(applicationConfig, xPathNodeClientConfigurationName);

                foreach (XmlNode currentConfigurationNode in setupNodeList)
                {
                    // Both the ref and the configuration type attributes are required on every
                    // setup configuration node.
                    string configurationName = currentConfigurationNode.Attributes[ConstClass.AttributeRef].Value;
                    string configurationType = currentConfigurationNode.Attributes[ConstClass.AttributeConfigurationType].Value;

                    ClientDeployment clientDeployment = new ClientDeployment(configurationName, configurationType);

                    // Client deployments only read deployment groups; they have no consume groups.
                    LoadSetupConfiguration(ConstClass.ItemDeploymentGroups, ConstClass.ItemDeploymentGroup, currentConfigurationNode, applicationVersion, clientConfigurationList, configurationName, configurationType, clientDeployment.DeploymentGroupCollection, clientDeployment);

                    this.DeploymentConfigurationCollection.Add(clientDeployment);
                }
            }

            // The server pass runs after the client pass, so servers always come after clients in
            // DeploymentConfigurationCollection.
            setupNodeList = setupConfig.DocumentElement.SelectNodes(".//" + ConstClass.ItemServerConfiguration);

            if (setupNodeList != null)
            {
                ServerDeployment serverDeployment;
                string xPathNodeServerConfigurationName = BuildXPath(ConstClass.ItemApplication, ConstClass.ItemDeployment, ConstClass.ItemConfigurations, ConstClass.ItemServerConfigurations);
                Dictionary<string, XmlNode> configurationList = GetConfigurationsList(applicationConfig, xPathNodeServerConfigurationName);

                foreach (XmlNode currentConfigurationNode in setupNodeList)
                {
                    string configurationType = currentConfigurationNode.Attributes[ConstClass.AttributeConfigurationType].Value;
                    string configurationName = currentConfigurationNode.Attributes[ConstClass.AttributeRef].Value;
                    serverDeployment = new ServerDeployment(configurationName, configurationType);

                    LoadSetupConfiguration(ConstClass.ItemDeploymentGroups, ConstClass.ItemDeploymentGroup, currentConfigurationNode, applicationVersion, configurationList, configurationName, configurationType, serverDeployment.DeploymentGroupCollection, serverDeployment);
                    // The consume pass reuses the same application configuration map but reads the
                    // consume groups elements, so one setup node yields two independent group
                    // dictionaries.
                    LoadSetupConfiguration(ConstClass.ItemConsumeGroups, ConstClass.ItemConsumeGroup, currentConfigurationNode, applicationVersion, configurationList, configurationName, configurationType, serverDeployment.ConsumeGroupCollection, serverDeployment);

                    this.DeploymentConfigurationCollection.Add(serverDeployment);
                }
            }
        }

        /// <summary>
        /// Handles one setup configuration node and one group kind. It finds the setup groups
        /// element, works out the default machine and public addresses (environment variables may
        /// replace them), and picks the application configuration. It then fills
        /// deploymentGroupDictionary, in one of two ways chosen further down.
        /// </summary>
        private static void LoadSetupConfiguration(string groupsNodeName, string groupNodeName, XmlNode currentConfigurationNode, string version, Dictionary<string, XmlNode> applicationConfigurations, string configurationName, string configurationType, DeploymentGroupDictionary deploymentGroupDictionary, DeploymentConfiguration currentDeployedConfig)
        {
            // Read configuration in setup config file

            XmlNode groupsNode = currentConfigurationNode.SelectSingleNode(".//" + groupsNodeName);
            // With no groups element of this kind, nothing is added. No environment variable is
            // read, and the persistent flag is left unchanged.
            if (groupsNode == null)
            {
                return;
            }

            DeploymentGroup deploymentGroup;
            string defaultMachineAddress = string.Empty;
            // The attribute is optional; when it is absent the default stays empty until the
            // environment or the fallback below fills it.
            if (groupsNode.Attributes[ConstClass.AttributeDefaultMachineAddress] != null)
            {
                defaultMachineAddress = groupsNode.Attributes[ConstClass.AttributeDefaultMachineAddress].Value;
            }

            {
                // An environment variable that exists and is not empty replaces the
                // defaultMachineAddress attribute, which lets a deployment move services without
                // editing the setup file; see BuildMachineAddressEnvVarName for the name, e.g.
                // ZALNETRO.ServiceModel.Server.Consume.<name>.<type>.defaultMachineAddress.
                string envVarName = BuildMachineAddressEnvVarName(currentConfigurationNode.Name, groupNodeName, configurationName, configurationType);
                if (Lanlavik.EnvironmentVariableHelper.TryGetNotEmpty(envVarName, out string envVarValue))
                {
                    Lanlavik.Diagnostics.Trace.WriteLine(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "ServiceModel: WcfConfigurationGenerator: LoadSetupConfiguration: Surcharge par variable d'environnement trouvée pour l'attribut \"{0}\". Variable chargée: \"{1}\". Valeur d'origine: \"{2}\". Valeur de surcharge: \"{3}\".",
                            ConstClass.AttributeDefaultMachineAddress,
                            envVarName,
                            defaultMachineAddress ?? "<null>",
                            envVarValue ?? "<null>"),
                        Lanlavik.Diagnostics.TraceLevel.Info);
                    // The override wins even when the setup file already gave an address; the
                    // trace line records both values first.
                    defaultMachineAddress = envVarValue;
                }
            }

            string defaultPublicMachineAddress = string.Empty;
            if (groupsNode.Attributes[ConstClass.AttributeDefaultPublicMachineAddress] != null)
            {
                defaultPublicMachineAddress = groupsNode.Attributes[ConstClass.AttributeDefaultPublicMachineAddress].Value;
            }

            {
                // The public address override uses a different prefix from the machine address
                // override and does not depend on the node kind or group kind, e.g.
                // ZALNETRO.Service.<name>.<type>.defaultPublicMachineAddress.
                string envVarName = string.Join(
                    ".",
                    "ZALNETRO",
                    "Service",
                    configurationName,
                    configurationType,
                    ConstClass.AttributeDefaultPublicMachineAddress);

                if (Lanlavik.EnvironmentVariableHelper.TryGetNotEmpty(envVarName, out string envVarValue))
                {
                    Lanlavik.Diagnostics.Trace.WriteLine(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "ServiceModel: WcfConfigurationGenerator: LoadSetupConfiguration: Surcharge par variable d'environnement trouvée pour l'attribut \"{0}\". Variable chargée: \"{1}\". Valeur d'origine: \"{2}\". Valeur de surcharge: \"{3}\".",
                            ConstClass.AttributeDefaultPublicMachineAddress,
                            envVarName,
                            defaultPublicMachineAddress ?? "<null>",
                            envVarValue ?? "<null>"),
                        Lanlavik.Diagnostics.TraceLevel.Info);
                    defaultPublicMachineAddress = envVarValue;
                }
            }

            XmlNode configurationNode;
            // The universal key is tried before the typed key. ConvertUniversel only runs while an
            // include is being merged, so in an application file with no includes, an untyped
            // universal entry can still be present here and is preferred.
            if (applicationConfigurations.ContainsKey(configurationName + "_" + ConstClass.ConfigurationTypeUniversel))
            {
                configurationNode = applicationConfigurations[configurationName + "_" + ConstClass.ConfigurationTypeUniversel];
            }
            else if (applicationConfigurations.ContainsKey(configurationName + "_" + configurationType))
            {
                configurationNode = applicationConfigurations[configurationName + "_" + configurationType];
            }
            else
            {
                // Neither the universal key nor the typed key names an application configuration,
                // so the setup node refers to something the application file lacks.
                throw new ConfigurationConsistencyException(ConstClass.MessageConfigurationConsistencyException);
            }

            var persistentServiceNode = configurationNode.Attributes[ConstClass.AttributePersistentService];
            // Only a case-insensitive TRUE sets the flag. Any other value leaves the deployment's
            // current flag unchanged rather than clearing it.
            if (persistentServiceNode != null && string.Equals(persistentServiceNode.Value, "TRUE", StringComparison.OrdinalIgnoreCase))
            {
                currentDeployedConfig.ForcePersistentServices = true;
            }

            // Maps each group ref in the application configuration's groups element to its node;
            // the branch below uses it to validate and to enumerate groups.
            Dictionary<string, XmlNode> applicationServices = new Dictionary<string, XmlNode>();

            XmlNode applicationGroupsNode = configurationNode.SelectSingleNode(".//" + groupsNodeName);
            // A missing application groups element only logs a warning and leaves the map empty.
            // Any group the setup file lists then throws in the first branch, and the second
            // branch deploys nothing.
            if (applicationGroupsNode == null)
            {
                Lanlavik.Diagnostics.Trace.WriteLine(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "ServiceModel: WcfConfigurationGenerator: LoadSetupConfiguration: La configuration \"setup\" décrit un élément \"{0}\" pour la configuration \"{1}\"/\"{2}\" mais la cofiguration \"application\" ne contient aucun élément de ce type pour cette configuration. Aucun endpoint ou service ne sera déployé.",
                        groupsNodeName,
                        configurationName,
                        configurationType),
                    Lanlavik.Diagnostics.TraceLevel.Warning);
            }
            else
            {
                foreach (XmlNode applicationGroupNode in applicationGroupsNode.ChildNodes)
                {
                    // Every child needs a ref attribute. A ref that appears twice makes
                    // Dictionary.Add throw ArgumentException.
                    applicationServices.Add(applicationGroupNode.Attributes[ConstClass.AttributeRef].Value, applicationGroupNode);
                }
            }

            // Example: with no default address and groups A and B listed in the setup file, only A
            // and B are deployed, each with its own machineAddress attribute. With default srv1,
            // setup listing A at srv2, and application groups A, B and C, all three are deployed:
            // A on srv2, B and C on srv1.
            if (string.IsNullOrEmpty(defaultMachineAddress) && (currentConfigurationNode.SelectNodes(".//" + groupNodeName)).Count > 0)
            {
                // load service's configuration with machine address
                foreach (XmlNode currentDeploymentGroupNode in currentConfigurationNode.SelectNodes(".//" + groupNodeName))
                {
                    // In this branch every listed group must exist in the application
                    // configuration; an unknown ref throws the consistency exception.
                    if (!applicationServices.ContainsKey(currentDeploymentGroupNode.Attributes[ConstClass.AttributeRef].Value))
                    {
                        throw new ConfigurationConsistencyException(ConstClass.MessageConfigurationConsistencyException);
                    }

                    // The machineAddress attribute itself is passed, and it is null when absent.
                    // The public machine address is never applied in this branch.
                    deploymentGroup = new DeploymentGroup(currentDeploymentGroupNode.Attributes[ConstClass.AttributeRef].Value, currentDeploymentGroupNode.Attributes[ConstClass.AttributeMachineAddress]);

                    deploymentGroup.Version = version;
                    // A group listed twice in the setup file makes the dictionary Add throw.
                    deploymentGroupDictionary.Add(deploymentGroup.Name, deploymentGroup);
                }
            }
            else
            {
                // load service's configuration without machine address
                if (string.IsNullOrEmpty(defaultMachineAddress))
                {
                    // Reached when no address came from the attribute or the environment; this
                    // branch also runs when the setup file lists no groups at all.
                    defaultMachineAddress = "localhost";
                }

                // In this branch the setup-listed groups only refine addresses. Listed refs that
                // are missing from the application configuration are never checked and are
                // silently ignored.
                Dictionary<string, string> groupsWithAddress = new Dictionary<string, string>();

                foreach (XmlNode currentDeploymentGroupNode in currentConfigurationNode.SelectNodes(".//" + groupNodeName))
                {
                    string machineAddress = string.Empty;
                    if (currentDeploymentGroupNode.Attributes[ConstClass.AttributeMachineAddress] != null)
                    {
                        machineAddress = currentDeploymentGroupNode.Attributes[ConstClass.AttributeMachineAddress].Value;
                    }

                    groupsWithAddress.Add(currentDeploymentGroupNode.Attributes[ConstClass.AttributeRef].Value, machineAddress);
                }

                foreach (XmlNode xmlNode in applicationServices.Values)
                {
                    // The group is created without an attribute, so its address comes only from
                    // the assignments below.
                    deploymentGroup = new DeploymentGroup(xmlNode.Attributes[ConstClass.AttributeRef].Value, null);

                    deploymentGroup.Version = version;
                    deploymentGroup.MachineAddress = defaultMachineAddress;

                    if (groupsWithAddress.ContainsKey(deploymentGroup.Name) && !string.IsNullOrEmpty(groupsWithAddress[deploymentGroup.Name]))
                    {
                        // A listed group without a machineAddress attribute keeps the default
                        // address.
                        deploymentGroup.MachineAddress = groupsWithAddress[deploymentGroup.Name];
                    }

                    // A blank or whitespace-only public address is ignored, and the group keeps
                    // whatever default DeploymentGroup gives it.
                    if (!string.IsNullOrWhiteSpace(defaultPublicMachineAddress))
                    {
                        deploymentGroup.OptionnalPublicMachineAddress = defaultPublicMachineAddress;
                    }

                    deploymentGroupDictionary.Add(deploymentGroup.Name, deploymentGroup);
                }
            }
        }

        /// <summary>
        /// Loads a file with XmlResolver set to null, so no external resources such as DTDs are
        /// fetched. It then serializes the document, removes every xmlns declaration with a
        /// case-insensitive regex and parses the result again. After that, bare element names match
        /// in XPath without a namespace manager.
        /// </summary>
        public static XmlDocument LoadXmlConfigFile(string pathFileConfig)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            // A missing file or malformed XML makes Load throw, and the exception reaches the
            // caller unchanged.
            document.Load(pathFileConfig);

            // desactiver les NS
            document.LoadXml(Regex.Replace(document.OuterXml, @"(xmlns:?[^=]*=[""][^""]*[""])", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Multiline));

            // retirer les commentaires
            XmlNodeList commentsNode = document.SelectNodes("//comment()");
            // Comments are removed because later loops over ChildNodes read Attributes without
            // checking the node type, and a comment node has no attributes.
            foreach (XmlNode node in commentsNode)
            {
                node.ParentNode.RemoveChild(node);
            }

            return document;
        }

        /// <summary>
        /// Reads the application's includes element. For each child it resolves the href, records
        /// an IncludeRef, and merges the file into the application document unless it is optional
        /// and missing. It then removes the includes element. It returns null when there is no
        /// includes element; otherwise it returns one entry per child, including skipped files.
        /// </summary>
        internal static List<IncludeRef> TreatmentIncludesInApplicationConfig(XmlDocument applicationConfigDocument, string applicationConfigFilePath, string applicationName)
        {
            XmlNode includesNode = applicationConfigDocument.SelectSingleNode(BuildXPath(ConstClass.ItemApplication, "includes"));
            if (includesNode != null)
            {
                List<IncludeRef> includeRefses = new List<IncludeRef>();
                string hRef;
                bool isFileOptional;
                foreach (XmlNode node in includesNode.ChildNodes)
                {
                    hRef = node.Attributes[ConstClass.AttributeHRef].Value;
                    // A relative href is resolved against the application file's folder first. If
                    // no file exists there, it is resolved against the running assembly's folder.
                    // Example: an application file in folder D with href common.xml tries
                    // D/common.xml, then common.xml beside the assembly.
                    if (!Path.IsPathRooted(hRef))
                    {
                        string fullFilePath = Path.Combine(Path.GetDirectoryName(applicationConfigFilePath), hRef);
                        // The assembly-folder fallback only applies when the application path is
                        // not empty.
                        if (!File.Exists(fullFilePath) && !string.IsNullOrEmpty(applicationConfigFilePath))
                        {
                            fullFilePath = Path.Combine(PathUtils.GetCurrentAssemblyPath(), hRef);
                        }

                        hRef = fullFilePath;
                    }

                    // bool.TryParse accepts true or false in any letter case; an unparsable value
                    // counts as required.
                    if (node.Attributes[ConstClass.AttributeOptional] != null)
                    {
                        if (!bool.TryParse(node.Attributes[ConstClass.AttributeOptional].Value, out isFileOptional))
                        {
                            isFileOptional = false;
                        }
                    }
                    else
                    {
                        isFileOptional = false;
                    }

                    // The IncludeRef is recorded before the existence check, so optional files
                    // that were skipped are still listed.
                    includeRefses.Add(
                        new IncludeRef
                        {
                            FilePath = hRef,
                            Optional = isFileOptional
                        });


                    // A required file is always loaded, so a missing required include makes Load
                    // throw; an optional one is loaded only if it exists.
                    if (!isFileOptional || (isFileOptional && File.Exists(hRef)))
                    {
                        XmlDocument include = LoadXmlConfigFile(hRef);

                        // The placeholder is replaced in the whole serialized text and the result
                        // is parsed again, so the application name can appear inside any element
                        // name, attribute or text of the include.
                        string replace = include.OuterXml.Replace(ConstClass.JokerApplicationName, applicationName);
                        include.LoadXml(replace);
                        // The root receives the href as written, not the resolved path;
                        // IncludeConfigurations compares this value with exclude attributes.
                        include.DocumentElement.SetAttributeNode(ConstClass.AttributePathFileRef, string.Empty).Value = node.Attributes[ConstClass.AttributeHRef].Value;

                        // Includes merge in document order, so each later include sees the content
                        // earlier ones added.
                        IncludeApplicationConfigDocument(applicationConfigDocument, include);
                    }
                }

                // The includes element is removed from the application document, so the root kept
                // in _applicationsConfig no longer carries it.
                includesNode.ParentNode.RemoveChild(includesNode);
                return includeRefses;
            }

            return null;
        }

        /// <summary>
        /// Four sections (parameters, default parameter groups, service groups and deployment
        /// groups) are merged by appending the include's children. Client and server configuration
        /// sets are merged entry by entry by IncludeConfigurations.
        /// </summary>
        private static void IncludeApplicationConfigDocument(XmlDocument applicationConfigDocument, XmlDocument includeDocument)
        {
            IncludeNode(includeDocument, applicationConfigDocument, BuildXPath(ConstClass.ItemApplication, ConstClass.ItemParameters));
            IncludeNode(includeDocument, applicationConfigDocument, BuildXPath(ConstClass.ItemApplication, ConstClass.ItemDefaultParametersGroups));
            IncludeNode(includeDocument, applicationConfigDocument, BuildXPath(ConstClass.ItemApplication, ConstClass.ItemServiceGroups));
            IncludeNode(includeDocument, applicationConfigDocument, BuildXPath(ConstClass.ItemApplication, ConstClass.ItemDeployment, ConstClass.ItemDeploymentGroups));
            IncludeConfigurations(includeDocument, applicationConfigDocument, BuildXPath(ConstClass.ItemApplication, ConstClass.ItemDeployment, ConstClass.ItemConfigurations, ConstClass.ItemClientConfigurations));
            IncludeConfigurations(includeDocument, applicationConfigDocument, BuildXPath(ConstClass.ItemApplication, ConstClass.ItemDeployment, ConstClass.ItemConfigurations, ConstClass.ItemServerConfigurations));
        }

        private static void IncludeConfigurations(XmlDocument sourceDoc, XmlDocument destDoc, string xPathNodeConfigurationName)
        {
            // Both documents are split before the keys are built, so a universal entry on either
            // side matches typed keys on the other.
            ConvertUniversel(destDoc, xPathNodeConfigurationName);

            ConvertUniversel(sourceDoc, xPathNodeConfigurationName);

            // The map is built once, before the loop. Configurations this loop appends are not
            // added to it, so later wildcard or same-key source entries in the same include do not
            // reach them.
            Dictionary<string, XmlNode> destConfigurationCollection = GetConfigurationsList(destDoc, xPathNodeConfigurationName);
            XmlNode confsourceNode = sourceDoc.SelectSingleNode(xPathNodeConfigurationName);
            foreach (XmlNode configSourceNode in confsourceNode.ChildNodes)
            {
                string confName = configSourceNode.Attributes[ConstClass.AttributeName].Value;
                string confType = configSourceNode.Attributes[ConstClass.AttributeConfigurationType].Value;
                string confKey = confName + "_" + confType;
                // Example: a source entry with name VariableAll and type Local is applied to every
                // Local destination configuration; with both set to VariableAll it reaches every
                // destination configuration.
                if (confName == ConstClass.VariableAll || confType == ConstClass.VariableAll)
                {
                    // parcourir tout les elements et remplacer ceux concernés
                    foreach (XmlNode item in destConfigurationCollection.Values)
                    {
                        // Only wildcard entries consult exclude. VariableAll opts a destination
                        // out of every wildcard. A value equal, ignoring case, to this include's
                        // href opts it out of this file only. Exact-key merges ignore exclude.
                        if (item.Attributes[ConstClass.AttributeExclude] != null)
                        {
                            string exclude = item.Attributes[ConstClass.AttributeExclude].Value;
                            if (exclude == ConstClass.VariableAll || string.Equals(exclude, sourceDoc.DocumentElement.Attributes[ConstClass.AttributePathFileRef].Value, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                        }

                        if ((confName == ConstClass.VariableAll || confName == item.Attributes[ConstClass.AttributeName].Value) && (confType == ConstClass.VariableAll || confType == item.Attributes[ConstClass.AttributeConfigurationType].Value))
                        {
                            // Deployment groups are appended to the destination's element, or
                            // imported whole when the destination has none.
                            IncludeNode(configSourceNode.SelectSingleNode(ConstClass.ItemDeploymentGroups), item, ConstClass.ItemDeploymentGroups);

                            IncludeConsumeGroups(configSourceNode, item);
                        }
                    }
                }
                else if (destConfigurationCollection.ContainsKey(confKey))
                {
                    IncludeNode(configSourceNode.SelectSingleNode(ConstClass.ItemDeploymentGroups), destConfigurationCollection[confKey], ConstClass.ItemDeploymentGroups);

                    IncludeConsumeGroups(configSourceNode, destConfigurationCollection[confKey]);
                }
                else
                {
                    // A source configuration with no matching destination is copied whole to the
                    // end of the destination set.
                    XmlNode newConfigDestNode = destDoc.ImportNode(configSourceNode, true);
                    destDoc.SelectSingleNode(xPathNodeConfigurationName).AppendChild(newConfigDestNode);
                }
            }
        }

        /// <summary>
        /// Replaces each universal configuration with three deep copies typed Local, Reseau and
        /// FAH. Example: one universal entry named Orders becomes Orders_Local, Orders_Reseau and
        /// Orders_FAH. Sets with no universal entries, and documents without the set, are left
        /// unchanged.
        /// </summary>
        private static void ConvertUniversel(XmlDocument document, string xPathNodeConfigurationName)
        {
            XmlNode confGpNode = document.SelectSingleNode(xPathNodeConfigurationName);

            if (confGpNode != null)
            {
                // Dichotomie du serveur universelle en serveur local et reseau
                List<XmlNode> nodesToDelete = new List<XmlNode>();
                // ChildNodes is live, so the appended clones are visited too; because they are no
                // longer universal they are left alone.
                foreach (XmlNode node in confGpNode.ChildNodes)
                {
                    if (node.Attributes[ConstClass.AttributeConfigurationType].Value == ConstClass.ConfigurationTypeUniversel)
                    {
                        XmlNode cloneNode = node.CloneNode(true);
                        cloneNode.Attributes[ConstClass.AttributeConfigurationType].Value = ConfigurationType.Local.ToString();
                        node.ParentNode.AppendChild(cloneNode);

                        cloneNode = node.CloneNode(true);
                        cloneNode.Attributes[ConstClass.AttributeConfigurationType].Value = ConfigurationType.Reseau.ToString();
                        node.ParentNode.AppendChild(cloneNode);

                        cloneNode = node.CloneNode(true);
                        cloneNode.Attributes[ConstClass.AttributeConfigurationType].Value = ConfigurationType.FAH.ToString();
                        node.ParentNode.AppendChild(cloneNode);

                        nodesToDelete.Add(node);
                    }
                }

                // Removal waits for a second loop, because removing from the live child list
                // during the first loop would shift it and skip the next sibling.
                foreach (XmlNode nodeToDelete in nodesToDelete)
                {
                    nodeToDelete.ParentNode.RemoveChild(nodeToDelete);
                }
            }
        }

        /// <summary>
        /// When the destination already has consume groups, the source's children are appended to
        /// it; otherwise the whole source element is imported as a new child. A source without
        /// consume groups changes nothing.
        /// </summary>
        private static void IncludeConsumeGroups(XmlNode nodeConfigurationSource, XmlNode nodeConfigurationDest)
        {
            XmlNode consumeGroupsSourceNode = nodeConfigurationSource.SelectSingleNode(ConstClass.ItemConsumeGroups);
            if (consumeGroupsSourceNode != null)
            {
                XmlNode consumeGroupsDestNode = nodeConfigurationDest.SelectSingleNode(ConstClass.ItemConsumeGroups);
                if (consumeGroupsDestNode != null)
                {
                    IncludeNode(consumeGroupsSourceNode, consumeGroupsDestNode);
                }
                else
                {
                    XmlNode newNode = nodeConfigurationDest.OwnerDocument.ImportNode(consumeGroupsSourceNode, true);
                    if (newNode != null)
                    {
                        nodeConfigurationDest.AppendChild(newNode);
                    }
                }
            }
        }

        /// <summary>
        /// Overload used when the same path names the section in both documents.
        /// </summary>
        private static void IncludeNode(XmlDocument sourceDoc, XmlDocument destDoc, string xPath)
        {
            IncludeNode(sourceDoc, destDoc, xPath, xPath);
        }

        /// <summary>
        /// Appends all children of sourceNode to destNode through an imported copy, so the source
        /// document itself is never modified; if either node is null, nothing happens.
        /// </summary>
        private static void IncludeNode(XmlNode sourceNode, XmlNode destNode)
        {
            if (sourceNode == null || destNode == null)
            {
                return;
            }

            XmlNode importNode = destNode.OwnerDocument.ImportNode(sourceNode, true);
            // AppendChild moves a node out of importNode, so the count shrinks on each pass and
            // index zero always holds the next child in the original order.
            while (importNode.ChildNodes.Count > 0)
            {
                destNode.AppendChild(importNode.ChildNodes[0]);
            }
        }

        private static void IncludeNode(XmlDocument sourceDoc, XmlDocument destDoc, string xPathSource, string xPathDest)
        {
            // Example: a destination path a/b/c gives parent path a/b and element name c. Every
            // call here passes a path of at least two parts, so a slash is always found.
            int lastSlash = xPathDest.LastIndexOf('/');
            IncludeNode(sourceDoc.SelectSingleNode(xPathSource), destDoc.SelectSingleNode(xPathDest.Substring(0, lastSlash)), xPathDest.Substring(lastSlash + 1));
        }

        /// <summary>
        /// A destination lacking the element gets the whole imported source element, as
        /// configurations and consume groups do.
        /// </summary>
        private static void IncludeNode(XmlNode sourceNode, XmlNode destParentNode, string destName)
        {
            // A missing parent leaves destNode null, and the two-node overload then returns
            // without doing anything; a null source with an existing destination also changes
            // nothing.
            XmlNode destNode = destParentNode?.SelectSingleNode(destName);
            if (sourceNode != null && destNode == null && destParentNode != null)
            {
                destParentNode.AppendChild(destParentNode.OwnerDocument.ImportNode(sourceNode, true));
                return;
            }

            IncludeNode(sourceNode, destNode);
        }

        /// <summary>
        /// Joins the parts with "/" and adds no leading slash. Example: parts a and b give a/b,
        /// which from a document selects a root element a and its child b.
        /// </summary>
        private static string BuildXPath(params string[] paths)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (string path in paths)
            {
                if (stringBuilder.Length != 0)
                {
                    stringBuilder.Append("/");
                }

                stringBuilder.Append(path);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Keys each configuration in the set by name and type joined with an underscore. A missing
        /// set yields an empty map, and two entries with the same key make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        private static Dictionary<string, XmlNode> GetConfigurationsList(XmlDocument document, string xPathNodeConfigurationName)
        {
            XmlNode destConfigurationGpNode = document.SelectSingleNode(xPathNodeConfigurationName);
            Dictionary<string, XmlNode> nodeCollection = new Dictionary<string, XmlNode>();
            if (destConfigurationGpNode != null)
            {
                foreach (XmlNode configDestNode in destConfigurationGpNode.ChildNodes)
                {
                    string configKey = configDestNode.Attributes[ConstClass.AttributeName].Value + "_" + configDestNode.Attributes[ConstClass.AttributeConfigurationType].Value;
                    nodeCollection.Add(configKey, configDestNode);
                }
            }

            return nodeCollection;
        }

        /// <summary>
        /// Builds ZALNETRO.ServiceModel.Server[.Consume] or ZALNETRO.ServiceModel.Client, followed
        /// by name, type and the defaultMachineAddress attribute name. Any other node or group kind
        /// throws NotSupportedException; client nodes ignore the group kind.
        /// </summary>
        internal static string BuildMachineAddressEnvVarName(
            string currentConfigurationNodeName,
            string groupNodeName,
            string configurationName,
            string configurationType)
        {
            // Example: serverConfiguration with consumeGroup, name Orders and type Local gives the
            // prefix, then .ServiceModel.Server.Consume.Orders.Local, then the attribute name. A
            // clientConfiguration node gives .Client instead, and no group segment.
            string envVarName = "ZALNETRO.ServiceModel";
            const string envVarNameDotSeparator = ".";
            if (string.Equals(currentConfigurationNodeName, "serverConfiguration", StringComparison.OrdinalIgnoreCase))
            {
                envVarName = string.Join(envVarNameDotSeparator, new[] { envVarName, "Server" });

                if (string.Equals(groupNodeName, "consumeGroup", StringComparison.OrdinalIgnoreCase))
                {
                    envVarName = string.Join(envVarNameDotSeparator, new[] { envVarName, "Consume" });
                }
                else if (string.Equals(groupNodeName, "deploymentGroup", StringComparison.OrdinalIgnoreCase))
                {
                }
                else
                {
                    throw new NotSupportedException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "WcfConfigurationGenerator.LoadSetupConfiguration: Unexpected node '{0}'.",
                            groupNodeName));
                }
            }
            else if (string.Equals(currentConfigurationNodeName, "clientConfiguration", StringComparison.OrdinalIgnoreCase))
            {
                envVarName = string.Join(envVarNameDotSeparator, new[] { envVarName, "Client" });
            }
            else
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "WcfConfigurationGenerator.LoadSetupConfiguration: Unexpected node '{0}'.",
                        currentConfigurationNodeName));
            }

            // The name and type are inserted as they are, so a dot inside either one adds extra
            // segments to the variable name.
            string subEnvVarName = string.Join(envVarNameDotSeparator, new[] { envVarName, configurationName, configurationType, ConstClass.AttributeDefaultMachineAddress });

            return subEnvVarName;
        }

        /// <summary>
        /// Collects base parameters and service behaviors from the framework file. Base parameters
        /// go to the out dictionary keyed by name; behaviors go into ServiceBehaviorCollection. A
        /// repeated name in either set throws.
        /// </summary>
        private void LoadFrameworkConfig(out Dictionary<string, BaseParameter> baseParametercollection)
        {
            baseParametercollection = new Dictionary<string, BaseParameter>();

            // Init with Framework Config
            XmlDocument url = LoadXmlConfigFile(this._frameworkInstall);

            // The XPath expressions below are relative to this root, so both sets must be its
            // direct children or grandchildren as written.
            XmlElement configuration = url.DocumentElement;

            // Node BaseParameter
            XmlNodeList baseParamGroupsNode = configuration.SelectNodes(ConstClass.ItemBaseParameter);
            foreach (XmlNode item in baseParamGroupsNode)
            {
                // The type is parsed ignoring case; a value that matches no ConfigurationType
                // member makes Enum.Parse throw ArgumentException.
                ConfigurationType cfgType = (ConfigurationType)Enum.Parse(typeof(ConfigurationType), item.Attributes[ConstClass.AttributeConfigurationType].Value, true);
                BaseParameter basePrm = new BaseParameter(item.Attributes[ConstClass.AttributeName].Value, cfgType, item);
                baseParametercollection.Add(item.Attributes[ConstClass.AttributeName].Value, basePrm);
            }

            // Node ServiceBehavior
            XmlNodeList serviceBehaviorsNode = configuration.SelectNodes(ConstClass.ItemServiceBehaviors + "/" + ConstClass.ItemBehavior);
            foreach (XmlNode item in serviceBehaviorsNode)
            {
                // On charge les ServiceBehavior.
                ServiceBehavior srvBehavior = new ServiceBehavior();
                // The behavior keeps its whole XML node, so later consumers read its settings from
                // there.
                srvBehavior.Node = item;
                srvBehavior.Name = item.Attributes[ConstClass.AttributeName].Value;
                this.ServiceBehaviorCollection.Add(srvBehavior.Name, srvBehavior);
            }
        }

        /// <summary>
        /// First builds every application parameter and, where needed, its non-secure clone. Then,
        /// for every deployment group of every deployment, it reads addresses and parameters and
        /// attaches service groups. Service groups are shared across all deployments through one
        /// dictionary.
        /// </summary>
        private void LoadApplicationConfig(Dictionary<string, BaseParameter> baseParametercollection)
        {
            // Load application parameters
            XmlNode xmlNode = this._applicationsConfig.SelectSingleNode(ConstClass.ItemParameters);

            // The parameters element must exist under the application root; if it is missing,
            // xmlNode is null and this call throws.
            foreach (XmlNode item in xmlNode.SelectNodes(ConstClass.ItemParameter))
            {
                ApplicationParameter prm = new ApplicationParameter(item.Attributes[ConstClass.AttributeName].Value);
                string baseParam = item.Attributes[ConstClass.ItemBaseParameter].Value;
                // An unknown base parameter name throws KeyNotFoundException.
                prm.BaseParameter = baseParametercollection[baseParam];
                // Overloads are applied before the security test below, so a security child set to
                // On can alone cause a non-secure clone.
                DetermineOverload(prm, item);
                this.ApplicationParameterCollection.Add(item.Attributes[ConstClass.AttributeName].Value, prm);

                // Example: with either force flag on and parameter Tcp secure through its mode or
                // its base binding's security level, a clone named Tcp-NonSecureAutoGenerated is
                // added and Tcp points to it. Otherwise a parameter points to itself, so
                // NonSecureApplicationParameter is never left unset.
                if ((this.ForceNonSecureServiceEndpoints || this.ForceNonSecureClientEndpoints) && (prm.SecurityModeValue == SecurityModeValue.On || (int)prm.BaseParameter.Binding.Security >= 1))
                {
                    var nonSecureApplicationParameter = prm.GetNonSecureClone("-NonSecureAutoGenerated");
                    this.ApplicationParameterCollection.Add(item.Attributes[ConstClass.AttributeName].Value + "-NonSecureAutoGenerated", nonSecureApplicationParameter);

                    prm.NonSecureApplicationParameter = nonSecureApplicationParameter;
                }
                else
                {
                    prm.NonSecureApplicationParameter = prm;
                }
            }

            // One ServiceGroup per name for the whole load, so every deployment group that
            // references a name gets the same instance.
            Dictionary<string, ServiceGroup> serviceGroupCollection = new Dictionary<string, ServiceGroup>();
            foreach (DeploymentConfiguration deploymentConfiguration in this._deploymentConfigurationCollection)
            {
                if (deploymentConfiguration is ServerDeployment serverDeployment)
                {
                    foreach (DeploymentGroup deploymentGroup in serverDeployment.DeploymentGroupCollection.Values)
                    {
                        // The third-party flag is set inside GenerateDeployGroup (through
                        // ReadAddressAndParameter), so the check has to come after the call. Only
                        // server deployment groups are rejected this way; consume and client
                        // groups may belong to other applications.
                        this.GenerateDeployGroup(serviceGroupCollection, deploymentGroup, serverDeployment.ConfigurationType.ToString());

                        // third party application are not authorized in deploymentGroup
                        if (deploymentGroup.ThirdPartyApplication)
                        {
                            throw new ApplicationNameNotAvailableException(string.Format(CultureInfo.InvariantCulture, ConstClass.MessageApplicationNameNotAvailable, deploymentGroup.ApplicationName, this._applicationName));
                        }
                    }

                    foreach (DeploymentGroup deploymentGroup in serverDeployment.ConsumeGroupCollection.Values)
                    {
                        this.GenerateDeployGroup(serviceGroupCollection, deploymentGroup, serverDeployment.ConfigurationType.ToString());
                    }
                }
                else
                {
                    // Anything that is not a ServerDeployment is taken as a client deployment.
                    ClientDeployment clientDeployment = deploymentConfiguration as ClientDeployment;

                    foreach (DeploymentGroup deploymentGroup in clientDeployment.DeploymentGroupCollection.Values)
                    {
                        this.GenerateDeployGroup(serviceGroupCollection, deploymentGroup, clientDeployment.ConfigurationType.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Finds the deploymentGroup element whose name matches, reads its address and parameter
        /// settings, then resolves each serviceGroup ref to a shared ServiceGroup. A group is built
        /// with its contracts the first time its name is seen and reused afterwards.
        /// </summary>
        private void GenerateDeployGroup(Dictionary<string, ServiceGroup> serviceGroupCollection, DeploymentGroup deploymentGroup, string configurationType)
        {
            // The group name is placed between single quotes in the XPath, and the first match
            // anywhere in the application document is used. With no match, deployment is null and
            // the next call throws.
            XmlNode deployment = this._applicationsConfig.SelectSingleNode(".//" + ConstClass.ItemDeploymentGroup + "[@" + ConstClass.AttributeName + "='" + deploymentGroup.Name + "']");
            this.ReadAddressAndParameter(deploymentGroup, deployment, configurationType);

            XmlNodeList servicesGroups = deployment.SelectNodes(ConstClass.ItemServiceGroup);
            foreach (XmlNode serviceGroup in servicesGroups)
            {
                string serviceGpName = serviceGroup.Attributes[ConstClass.AttributeRef].Value;

                if (!serviceGroupCollection.ContainsKey(serviceGpName))
                {
                    ServiceGroup newServiceGroup = new ServiceGroup(serviceGpName);

                    // A serviceGroup with no definition under serviceGroups is still created and
                    // cached, with no contracts.
                    XmlNode instrucServicesGp = serviceGroup.OwnerDocument.SelectSingleNode(".//" + ConstClass.ItemServiceGroups + "//" + ConstClass.ItemServiceGroup + "[@" + ConstClass.AttributeName + "='" + serviceGpName + "']");
                    if (instrucServicesGp != null)
                    {
                        XmlNodeList xmlContractList = instrucServicesGp.SelectNodes(".//" + ConstClass.ItemContracts + "//" + ConstClass.ItemContract);

                        // Precedence: the contract's own protocol type, then the service group's,
                        // then DefaultProtocolType. Enum.TryParse is case-sensitive here, so a
                        // value that does not parse falls through to the next level.
                        ProtocolType? currentDefaultNewValue = null;
                        ProtocolType tempProtocol;
                        if (instrucServicesGp.Attributes[ConstClass.AttributeProtocolType] != null
                            && Enum.TryParse(instrucServicesGp.Attributes[ConstClass.AttributeProtocolType].Value, out tempProtocol))
                        {
                            currentDefaultNewValue = tempProtocol;
                        }

                        foreach (XmlNode xmlContract in xmlContractList)
                        {
                            string strContractName = xmlContract.Attributes[ConstClass.AttributeName].Value;
                            string strContractType = xmlContract.Attributes[ConstClass.AttributeImplementationType].Value;
                            ProtocolType protocolType;
                            ProtocolType? contractProtocol = null;
                            if (xmlContract.Attributes[ConstClass.AttributeProtocolType] != null
                                && Enum.TryParse(xmlContract.Attributes[ConstClass.AttributeProtocolType].Value, out tempProtocol))
                            {
                                contractProtocol = tempProtocol;
                            }

                            if (contractProtocol != null)
                            {
                                protocolType = (ProtocolType)contractProtocol;
                            }
                            else if (currentDefaultNewValue != null)
                            {
                                protocolType = (ProtocolType)currentDefaultNewValue;
                            }
                            else
                            {
                                protocolType = this.DefaultProtocolType;
                            }

                            // When the registry has no handler for the protocol, the contract is
                            // skipped silently.
                            CustomConfigurationDeployment configurationDeployment = ConfigurationDeployment.Instance[protocolType];
                            if (configurationDeployment != null)
                            {
                                ContractBase contract = configurationDeployment.CreateContract(strContractName, strContractType);
                                // Two contracts with the same name in one service group make Add
                                // throw.
                                newServiceGroup.ContractCollection.Add(contract.Name, contract);
                            }
                        }
                    }

                    // The new group is cached first and then attached. Adding the same ref twice
                    // within one deployment group throws in either branch.
                    serviceGroupCollection.Add(serviceGpName, newServiceGroup);
                    deploymentGroup.ServiceGroupCollection.Add(serviceGpName, newServiceGroup);
                }
                else
                {
                    deploymentGroup.ServiceGroupCollection.Add(serviceGpName, serviceGroupCollection[serviceGpName]);
                }
            }
        }

        private void ReadAddressAndParameter(DeploymentGroup deploymentGroup, XmlNode deployment, string configurationType)
        {
            bool specificAddress = false;

            // The application attribute is required on every deployment group element.
            deploymentGroup.ApplicationName = deployment.Attributes[ConstClass.AttributeApplication].Value;

            // The extended name uses exact-case equality while the third-party test below ignores
            // case. A name that differs only in case therefore gets no extended name, yet is not
            // third-party.
            if (deploymentGroup.ApplicationName == this._applicationName)
            {
                deploymentGroup.ExtendedName = this._extendedName;
            }

            if (!string.Equals(deploymentGroup.ApplicationName, this._applicationName, StringComparison.OrdinalIgnoreCase))
            {
                // A third-party group drops the version stamped from the setup file; only its own
                // version attribute can give it one again.
                deploymentGroup.Version = string.Empty;
                deploymentGroup.ThirdPartyApplication = true;
            }

            if (deployment.Attributes[ConstClass.AttributeVersion] != null)
            {
                // An explicit version attribute replaces the version for any group, third-party or
                // not.
                deploymentGroup.Version = deployment.Attributes[ConstClass.AttributeVersion].Value ?? string.Empty;
            }

            // Convert.ToBoolean accepts true or false in any letter case; any other value throws
            // FormatException.
            deploymentGroup.MetaData = deployment.Attributes[ConstClass.AttributeMetaData] != null
                ? Convert.ToBoolean(deployment.Attributes[ConstClass.AttributeMetaData].Value, CultureInfo.InvariantCulture)
                : false;

            string address;
            bool addressAttributeExists = false;
            // Address rules: a non-empty attribute sets a specific address; an empty attribute
            // throws; an absent attribute clears Address to null.
            if (deployment.Attributes[ConstClass.AttributeAddress] != null)
            {
                addressAttributeExists = true;

                address = deployment.Attributes[ConstClass.AttributeAddress].Value;
                if (!string.IsNullOrEmpty(address))
                {
                    deploymentGroup.Address = address;
                    specificAddress = true;
                }
                else
                {
                    throw new SpecificAddressNotAvailableException(ConstClass.MessageSpecificAddressNotAvailable + address);
                }
            }
            else
            {
                deploymentGroup.Address = null;
            }

            // Persistence enabled
            if (deployment.Attributes[ConstClass.AttributePersistentService] != null && deployment.Attributes[ConstClass.AttributePersistentService].Value.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "TRUE")
            {
                // A case-insensitive TRUE sets the flag; any other value leaves it at its current
                // setting.
                deploymentGroup.PersistentService = true;
            }

            // Request application directory enabled
            if (deployment.Attributes[ConstClass.AttributeRequestAppDirectory] != null)
            {
                // The mere presence of an address attribute forbids requestAppDirectory, and so
                // does a group that belongs to this application; only then is the value itself
                // read.
                if (addressAttributeExists)
                {
                    throw new SpecificParameterNotAvailableException(ConstClass.MessageSpecificAddressWithRequestAppDirectory);
                }

                if (!deploymentGroup.ThirdPartyApplication)
                {
                    throw new RequestAppDirectoryNotAvailableException(ConstClass.MessageRequestAppDirectoryWithSameApplication);
                }

                if (deployment.Attributes[ConstClass.AttributeRequestAppDirectory].Value.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == "TRUE")
                {
                    deploymentGroup.RequestAppDirectory = true;
                }
            }

            // Example outcomes: parameter="P" always uses P. An empty parameter with a specific
            // address throws, and without one it leaves Parameter unset. An absent parameter with
            // a specific address throws; otherwise the default for this configuration type is
            // looked up.
            if (deployment.Attributes[ConstClass.AttributeParameter] != null)
            {
                string hardCoding = deployment.Attributes[ConstClass.AttributeParameter].Value;
                if (!string.IsNullOrEmpty(hardCoding))
                {
                    deploymentGroup.Parameter = hardCoding;
                }
                else
                {
                    if (specificAddress)
                    {
                        throw new SpecificParameterNotAvailableException(ConstClass.MessageSpecificParameterNotAvailableException);
                    }
                }
            }
            else
            {
                // if specificAddress, param must be set (defaultOverload will not be applied)
                if (specificAddress)
                {
                    throw new SpecificParameterNotAvailableException(ConstClass.MessageSpecificParameterNotAvailableException);
                }

                // Default parameter
                string defaultParameters = null;
                if (deployment.Attributes[ConstClass.AttributeDefaultParameters] != null)
                {
                    defaultParameters = deployment.Attributes[ConstClass.AttributeDefaultParameters].Value;
                }

                deploymentGroup.Parameter = this.FoundDefaultParameter(defaultParameters, configurationType);
            }
        }

        private string FoundDefaultParameter(string defaultParameters, string configurationType)
        {
            // search for defaultParameters node
            XmlNode xmlNode = null;
            // Looks up the defaultParameters element by name, takes its child parameter whose
            // configuration type equals the given string, and follows that child's ref to a
            // parameter with that name. It returns that parameter's name. If any step finds
            // nothing, a null dereference throws.
            if (defaultParameters != null)
            {
                xmlNode = this._applicationsConfig.SelectSingleNode(".//" + ConstClass.DefaultParameters + "[@" + ConstClass.AttributeName + "='" + defaultParameters + "']");
            }
            else
            {
                xmlNode = this._applicationsConfig.SelectSingleNode(".//" + ConstClass.DefaultParameters + "[@" + ConstClass.AttributeName + "='']");
            }

            // get parameter ref for given confType
            var parameterRef = xmlNode.SelectSingleNode(".//" + ConstClass.ItemParameter + "[@" + ConstClass.AttributeConfigurationType + "='" + configurationType + "']").Attributes[ConstClass.AttributeRef].Value;

            // Found Parameter name by id
            XmlNode parameterNode = this._applicationsConfig.SelectSingleNode(".//" + ConstClass.ItemParameter + "[@" + ConstClass.AttributeName + "='" + parameterRef + "']");
            // The returned name equals the ref that was looked up, so this lookup only confirms
            // that a parameter with that name exists.
            return parameterNode.Attributes[ConstClass.AttributeName].Value;
        }

        // Determination de la surcharge
        private static void DetermineOverload(ApplicationParameter applicationParameter, XmlNode node)
        {
            // Unknown child element names are ignored. For compression, timeOut, transfer and
            // messageEncoding, a missing attribute or the value Default leaves the parameter's
            // current setting untouched.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                if (subNode.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }

                switch (subNode.Name)
                {
                    case "security":
                        // The mode attribute is required on security; On in any letter case turns
                        // security on, and any other value turns it off.
                        if (string.Compare(subNode.Attributes[ConstClass.AttributeMode].Value, "On", true, CultureInfo.InvariantCulture) == 0)
                        {
                            applicationParameter.SecurityModeValue = SecurityModeValue.On;
                        }
                        else
                        {
                            applicationParameter.SecurityModeValue = SecurityModeValue.Off;
                        }

                        break;
                    case "compression":
                        string mode = string.Empty;
                        bool isCompressionNodeValid = subNode.Attributes[ConstClass.AttributeMode] != null && string.Compare(subNode.Attributes[ConstClass.AttributeMode].Value, "Default", StringComparison.OrdinalIgnoreCase) != 0;
                        if (isCompressionNodeValid)
                        {
                            mode = subNode.Attributes[ConstClass.AttributeMode].Value;
                            // Parsed ignoring case; a value that is not a CompressionType member
                            // throws ArgumentException.
                            applicationParameter.CompressionType = (CompressionType)Enum.Parse(typeof(CompressionType), mode, true);
                        }

                        break;
                    case "timeOut":
                        string value = string.Empty;
                        bool isValueNodeValid = subNode.Attributes["value"] != null && string.Compare(subNode.Attributes["value"].Value, "Default", StringComparison.OrdinalIgnoreCase) != 0;
                        if (isValueNodeValid)
                        {
                            value = subNode.Attributes["value"].Value;
                            // The value is stored as text and not parsed or checked here.
                            applicationParameter.TimeOut = value;
                        }

                        break;
                    case "transfer":
                        string transferMode = string.Empty;
                        bool isTransferNodeValid = subNode.Attributes[ConstClass.AttributeMode] != null && string.Compare(subNode.Attributes[ConstClass.AttributeMode].Value, "Default", StringComparison.OrdinalIgnoreCase) != 0;
                        if (isTransferNodeValid)
                        {
                            // Any non-Default mode other than Streamed, in any letter case, sets
                            // Streamed to false.
                            applicationParameter.Streamed = string.Compare(subNode.Attributes[ConstClass.AttributeMode].Value, "Streamed", true, CultureInfo.InvariantCulture) == 0;
                        }

                        break;
                    case "messageEncoding":
                        string messageEncoding = string.Empty;
                        bool isMessageEncodingNodeValid = subNode.Attributes[ConstClass.AttributeMode] != null && string.Compare(subNode.Attributes[ConstClass.AttributeMode].Value, "Default", StringComparison.OrdinalIgnoreCase) != 0;
                        if (isMessageEncodingNodeValid)
                        {
                            messageEncoding = subNode.Attributes[ConstClass.AttributeMode].Value;
                            // Parsed ignoring case; a value that is not a MessageEncodingType
                            // member throws ArgumentException.
                            applicationParameter.MessageEncodingType = (MessageEncodingType)Enum.Parse(typeof(MessageEncodingType), messageEncoding, true);
                        }

                        break;
                }
            }
        }
    }
}
