/*
 * Holds the fixed text of the service-model configuration layer: XML element and attribute names,
 * placeholder tokens, configuration file names, exception messages, diagnostic IDs, address scheme
 * prefixes, and default behavior and binding names. Most values are private consts exposed through
 * static read-only properties. A few are internal consts read directly. The class holds no state
 * and takes no input, so every call returns the same text. FrameWorkConfigurationFile is the only
 * property that builds its result instead of returning a constant unchanged.
 */
using System;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Activation.Configuration;

namespace Lanlavik.ServiceModel
{
    // Cette classe défini toutes les contantes utilisées dans la couche cache
    // afin de simplifier leur récupération et évité de faire des typos lors de la maitance du ocde
    // pour tout ça on utilse des propriétés en readonly que en lecteur.
    // pour toute nouvelle constantes il faut rajouter une propriété (différent de ce qui était avant)
    internal static class ConstClass
    {
        #region elements de config XML

        /// <summary>
        /// These are XML element names, and XML compares names with case, so each value must keep
        /// its exact spelling and casing.
        /// </summary>
        private const string _itemApplication = "application";
        private const string _itemDeployment = "deployment";
        /// <summary>
        /// Same text as _attributeAddress. Picking the element or the attribute property yields
        /// "address" either way.
        /// </summary>
        private const string _itemAddress = "address";
        private const string _itemClientConfiguration = "clientConfiguration";
        /// <summary>
        /// Differs from the previous value only by a trailing "s". Swapping ItemClientConfiguration
        /// and ItemClientConfigurations still compiles but selects the other name.
        /// </summary>
        private const string _itemClientConfigurations = "clientConfigurations";
        private const string _itemDeploymentGroup = "deploymentGroup";
        /// <summary>
        /// Same singular/plural pairing as the client and server configuration names around it. The
        /// two values differ by one letter.
        /// </summary>
        private const string _itemDeploymentGroups = "deploymentGroups";
        private const string _itemServerConfiguration = "serverConfiguration";
        private const string _itemServerConfigurations = "serverConfigurations";
        private const string _itemConsumeGroup = "consumeGroup";
        private const string _itemConsumeGroups = "consumeGroups";
        /// <summary>
        /// Same text as _attributeBaseParameter, so the element and attribute properties give
        /// identical strings.
        /// </summary>
        private const string _itemBaseParameter = "baseParameter";
        private const string _itemParameters = "parameters";
        /// <summary>
        /// Distinct from _itemDefaultParameters ("defaultParameters"). Only the trailing "Groups"
        /// separates the two.
        /// </summary>
        private const string _itemDefaultParametersGroups = "defaultParametersGroups";
        private const string _itemServiceGroup = "serviceGroup";
        private const string _itemServiceGroups = "serviceGroups";
        /// <summary>
        /// Same text as _attributeContract.
        /// </summary>
        private const string _itemContract = "contract";
        private const string _itemContracts = "contracts";
        private const string _itemBindings = "bindings";
        private const string _itemBehaviors = "behaviors";
        private const string _itemSecurity = "security";
        /// <summary>
        /// Same text as _attributeParameter. ItemParameters adds a trailing "s".
        /// </summary>
        private const string _itemParameter = "parameter";
        /// <summary>
        /// The value's casing is "endpointBehaviors", lowercase p, while the property is
        /// ItemEndPointBehaviors. The value, not the property name, is the text that gets compared.
        /// </summary>
        private const string _itemEndPointBehaviors = "endpointBehaviors";
        private const string _itemServiceBehaviors = "serviceBehaviors";
        private const string _itemBinding = "binding";
        private const string _itemBehavior = "behavior";
        private const string _itemClient = "client";
        private const string _itemEndpoint = "endpoint";
        /// <summary>
        /// The plural and singular forms again differ only by the final "s".
        /// </summary>
        private const string _itemExtendedEndpoints = "extendedEndpoints";
        private const string _itemExtendedEndpoint = "extendedEndpoint";
        private const string _itemServices = "services";
        private const string _itemService = "service";
        private const string _itemTransport = "transport";
        private const string _itemMessage = "message";
        private const string _itemConfiguration = "configuration";
        private const string _itemConfigurations = "configurations";
        private const string _itemWcfConfiguration = "wcfConfiguration";
        /// <summary>
        /// Same text as _attributeBindingConfiguration.
        /// </summary>
        private const string _itemBindingConfiguration = "bindingConfiguration";
        private const string _itemAssembliesContracts = "assembliesContracts";
        private const string _itemAssemblyFile = "assemblyFile";
        private const string _itemHost = "host";
        private const string _itemBaseAddresses = "baseAddresses";
        /// <summary>
        /// Same text as _attributeAddress and _itemAddress apart from its own value "add". It is a
        /// short generic word, so any search for it needs the surrounding element context.
        /// </summary>
        private const string _itemAdd = "add";
        private const string _itemDefaultParameters = "defaultParameters";
        private const string _itemInclude = "include";

        /// <summary>
        /// Each property returns its constant unchanged. The consts stay private, and callers reach
        /// them only through these read-only accessors.
        /// </summary>
        internal static string ItemApplication
        {
            get
            {
                return _itemApplication;
            }
        }
        internal static string ItemDeployment
        {
            get
            {
                return _itemDeployment;
            }
        }
        internal static string ItemAddress
        {
            get
            {
                return _itemAddress;
            }
        }
        internal static string ItemClientConfiguration
        {
            get
            {
                return _itemClientConfiguration;
            }
        }
        internal static string ItemClientConfigurations
        {
            get
            {
                return _itemClientConfigurations;
            }
        }
        internal static string ItemDeploymentGroup
        {
            get
            {
                return _itemDeploymentGroup;
            }
        }
        internal static string ItemDeploymentGroups
        {
            get
            {
                return _itemDeploymentGroups;
            }
        }
        internal static string ItemServerConfiguration
        {
            get
            {
                return _itemServerConfiguration;
            }
        }
        internal static string ItemServerConfigurations
        {
            get
            {
                return _itemServerConfigurations;
            }
        }
        internal static string ItemConsumeGroup
       {
            get
            {
                return _itemConsumeGroup;
            }
        }
        /// <summary>
        /// Plural partner of ItemConsumeGroup. Both return fixed text.
        /// </summary>
        internal static string ItemConsumeGroups
        {
            get
            {
                return _itemConsumeGroups;
            }

        }
        internal static string ItemBaseParameter
        {
            get
            {
                return _itemBaseParameter;
            }
        }
        internal static string ItemParameters
        {
            get
            {
                return _itemParameters;
            }
        }
        /// <summary>
        /// Returns "defaultParametersGroups", not the "defaultParameters" text returned by
        /// DefaultParameters.
        /// </summary>
        internal static string ItemDefaultParametersGroups
        {
            get
            {
                return _itemDefaultParametersGroups;
            }
        }
        internal static string ItemServiceGroup
        {
            get
            {
                return _itemServiceGroup;
            }
        }
        internal static string ItemServiceGroups
        {
            get
            {
                return _itemServiceGroups;
            }
        }
        internal static string ItemContract
        {
            get
            {
                return _itemContract;
            }
        }
        internal static string ItemContracts
        {
            get
            {
                return _itemContracts;
            }
        }
        internal static string ItemBindings
        {
            get
            {
                return _itemBindings;
            }
        }
        internal static string ItemBehaviors
        {
            get
            {
                return _itemBehaviors;
            }
        }
        internal static string ItemSecurity
        {
            get
            {
                return _itemSecurity;
            }
        }
        internal static string ItemParameter
        {
            get
            {
                return _itemParameter;
            }
        }
        /// <summary>
        /// Returns "endpointBehaviors" with a lowercase p despite the property's capital P.
        /// </summary>
        internal static string ItemEndPointBehaviors
        {
            get
            {
                return _itemEndPointBehaviors;
            }
        }
        internal static string ItemServiceBehaviors
        {
            get
            {
                return _itemServiceBehaviors;
            }
        }
        internal static string ItemBinding
        {
            get
            {
                return _itemBinding;
            }
        }
        internal static string ItemBehavior
        {
            get
            {
                return _itemBehavior;
            }
        }
        internal static string ItemClient
        {
            get
            {
                return _itemClient;
            }
        }
        internal static string ItemEndpoint
        {
            get
            {
                return _itemEndpoint;
            }
        }
        internal static string ItemExtendedEndpoints
        {
            get
            {
                return _itemExtendedEndpoints;
            }
        }
        internal static string ItemExtendedEndpoint
        {
            get
            {
                return _itemExtendedEndpoint;
            }
        }
        internal static string ItemServices
        {
            get
            {
                return _itemServices;
            }
        }
        internal static string ItemService
        {
            get
            {
                return _itemService;
            }
        }
        internal static string ItemTransport
        {
            get
            {
                return _itemTransport;
            }
        }
        internal static string ItemMessage
        {
            get
            {
                return _itemMessage;
            }
        }
        /// <summary>
        /// Returns "wcfConfiguration". This differs from ItemConfiguration ("configuration") by its
        /// prefix only.
        /// </summary>
        internal static string ItemWcfConfiguration
        {
            get
            {
                return _itemWcfConfiguration;
            }
        }
        internal static string ItemBindingConfiguration
        {
            get
            {
                return _itemBindingConfiguration;
            }
        }
        internal static string ItemConfiguration
        {
            get
            {
                return _itemConfiguration;
            }
        }

        internal static string ItemConfigurations
        {
            get
            {
                return _itemConfigurations;
            }
        }

        internal static string ItemAdd
        {
            get
            {
                return _itemAdd;
            }
        }

        internal static string ItemHost
        {
            get
            {
                return _itemHost;
            }
        }

        internal static string ItemBaseAddresses
        {
            get
            {
                return _itemBaseAddresses;
            }
        }

        internal static string ItemInclude
        {
            get
            {
                return _itemInclude;
            }
        }

        internal static string ItemAssembliesContracts
        {
            get
            {
                return _itemAssembliesContracts;
            }
        }

        internal static string ItemAssemblyFile
        {
            get
            {
                return _itemAssemblyFile;
            }
        }

        /// <summary>
        /// Has no Item prefix but returns the element constant _itemDefaultParameters.
        /// AttributeDefaultParameters returns the same text, "defaultParameters".
        /// </summary>
        internal static string DefaultParameters
        {
            get
            {
                return _itemDefaultParameters;
            }
        }

        #endregion 
        #region attributs de config XML
        /// <summary>
        /// Attribute names follow the same exact-case rule as the element names above.
        /// </summary>
        private const string _attributeAddress = "address";
        private const string _attributePublicAddress = "publicAddress";
        /// <summary>
        /// "ref" and the next value, "href", differ by one letter. Each selects a different
        /// attribute.
        /// </summary>
        private const string _attributeRef = "ref";
        private const string _attributeHRef = "href";
        private const string _attributeOptional = "optional";
        private const string _attributeMachineAddress = "machineAddress";
        /// <summary>
        /// The default machine address attribute and the default public one differ only by "Public"
        /// in the middle of the value.
        /// </summary>
        private const string _attributeDefaultMachineAddress = "defaultMachineAddress";
        private const string _attributeDefaultPublicMachineAddress = "defaultPublicMachineAddress";
        private const string _attributeSpecificAddress = "specificAddress";
        private const string _attributePersistentService = "persistentService";
        private const string _attributeRequestAppDirectory = "requestAppDirectory";
        private const string _attributeConfigurationType = "configurationType";
        private const string _attributeName = "name";
        private const string _attributeVersion = "version";
        /// <summary>
        /// Paired with versionBaseMax. The two names differ only in their last three letters.
        /// </summary>
        private const string _attributeVersionBaseMin = "versionBaseMin";
        private const string _attributeVersionBaseMax = "versionBaseMax";
        private const string _attributeMode = "mode";
        private const string _attributeParameter = "parameter";
        private const string _attributeBaseParameter = "baseParameter";
        private const string _attributeXmlns = "xmlns";
        private const string _attributeContract = "contract";
        private const string _attributeBinding = "binding";
        private const string _attributeBehaviorConfiguration = "behaviorConfiguration";
        private const string _attributeBindingConfiguration = "bindingConfiguration";
        /// <summary>
        /// The attribute text is "serviceBehavior", not "serviceBehaviorConfiguration".
        /// AttributeBehaviorConfiguration, by contrast, returns "behaviorConfiguration". Check the
        /// value rather than the property name when matching configuration files.
        /// </summary>
        private const string _attributeServiceBehaviorConfiguration = "serviceBehavior";
        private const string _attributeApplication = "application";
        private const string _attributeExtendedName = "extendedName";
        private const string _attributeImplementationType = "implementationType";
        private const string _attributeProtocolType = "protocolType";
        private const string _attributeClientCredentialType = "clientCredentialType";
        private const string _attributeProxyCredentialType = "proxyCredentialType";
        private const string _attributeAlgorithmSuite = "algorithmSuite";
        private const string _attributeProtectionLevel = "protectionLevel";
        private const string _attributeCompressionType = "compressionType";
        private const string _attributeMessageEncodingType = "messageEncodingType";
        /// <summary>
        /// Starts a trio with the Min and Max variants that follow. Each value is a separate
        /// attribute name.
        /// </summary>
        private const string _attributeMobileSynchroVersion = "mobileSynchroVersion";
        private const string _attributeMobileSynchroMinVersion = "mobileSynchroMinVersion";
        private const string _attributeMobileSynchroMaxVersion = "mobileSynchroMaxVersion";
        private const string _attributePath = "path";
        private const string _attributeMetaData = "metaData";
        private const string _attributeBaseAddress = "baseAddress";
        /// <summary>
        /// Same text as _itemDefaultParameters.
        /// </summary>
        private const string _attributeDefaultParameters = "defaultParameters";
        private const string _attributePathFileRef = "pathFileRef";
        private const string _attributeExclude = "exclude";



        /// <summary>
        /// Returns the same "address" text as ItemAddress.
        /// </summary>
        internal static string AttributeAddress
        {
            get
            {
                return _attributeAddress;
            }
        }
        internal static string AttributePublicAddress
        {
            get
            {
                return _attributePublicAddress;
            }
        }
        /// <summary>
        /// Returns "baseAddress", which is singular. The element name from ItemBaseAddresses is
        /// "baseAddresses".
        /// </summary>
        internal static string AttributeBaseAddress
        {
            get
            {
                return _attributeBaseAddress;
            }
        }
        internal static string AttributeRef
        {
            get
            {
                return _attributeRef;
            }
        }

        internal static string AttributeHRef
        {
            get
            {
                return _attributeHRef;
            }
        }
        internal static string AttributeOptional
        {
            get
            {
                return _attributeOptional;
            }
        }
        internal static string AttributeSpecificAddress
        {
            get
            {
                return _attributeSpecificAddress;
            }
        }
        internal static string AttributePersistentService
        {
            get
            {
                return _attributePersistentService;
            }
        }
        internal static string AttributeRequestAppDirectory
        {
            get
            {
                return _attributeRequestAppDirectory;
            }
        }
        internal static string AttributeMachineAddress
        {
            get
            {
                return _attributeMachineAddress;
            }
        }
        internal static string AttributeConfigurationType
        {
            get
            {
                return _attributeConfigurationType;
            }
        }
        internal static string AttributeName
        {
            get
            {
                return _attributeName;
            }
        }
        internal static string AttributeVersion
        {
            get
            {
                return _attributeVersion;
            }
        }
        internal static string AttributeVersionBaseMin
        {
            get
            {
                return _attributeVersionBaseMin;
            }
        }
        internal static string AttributeVersionBaseMax
        {
            get
            {
                return _attributeVersionBaseMax;
            }
        }
        internal static string AttributeMode
        {
            get
            {
                return _attributeMode;
            }
        }
        internal static string AttributeParameter
        {
            get
            {
                return _attributeParameter;
            }
        }
        internal static string AttributeBaseParameter
        {
            get
            {
                return _attributeBaseParameter;
            }
        }
        internal static string AttributeXmlns
        {
            get
            {
                return _attributeXmlns;
            }
        }
        internal static string AttributeContract
        {
            get
            {
                return _attributeContract;
            }
        }
        internal static string AttributeBinding
        {
            get
            {
                return _attributeBinding;
            }
        }
        internal static string AttributeBindingConfiguration
        {
            get
            {
                return _attributeBindingConfiguration;
            }
        }
        internal static string AttributeBehaviorConfiguration
        {
            get
            {
                return _attributeBehaviorConfiguration;
            }
        }
        /// <summary>
        /// Returns "serviceBehavior", despite the Configuration suffix in the property name.
        /// </summary>
        internal static string AttributeServiceBehaviorConfiguration
        {
            get
            {
                return _attributeServiceBehaviorConfiguration;
            }
        }
        internal static string AttributeApplication
        {
            get
            {
                return _attributeApplication;
            }
        }
        internal static string AttributeExtendedName
        {
            get
            {
                return _attributeExtendedName;
            }
        }
        internal static string AttributeImplementationType
        {
            get
            {
                return _attributeImplementationType;
            }
        }
        internal static string AttributeProtocolType
        {
            get
            {
                return _attributeProtocolType;
            }
        }
        internal static string AttributeAlgorithmSuite
        {
            get
            {
                return _attributeAlgorithmSuite;
            }
        }
        internal static string AttributeClientCredentialType
        {
            get
            {
                return _attributeClientCredentialType;
            }
        }
        internal static string AttributeProxyCredentialType
        {
            get
            {
                return _attributeProxyCredentialType;
            }
        }
        internal static string AttributeProtectionLevel
        {
            get
            {
                return _attributeProtectionLevel;
            }
        }
        internal static string AttributeMobileSynchroVersion
        {
            get
            {
                return _attributeMobileSynchroVersion;
            }
        }
        internal static string AttributeMobileSynchroMinVersion
        {
            get
            {
                return _attributeMobileSynchroMinVersion;
            }
        }
        internal static string AttributeMobileSynchroMaxVersion
        {
            get
            {
                return _attributeMobileSynchroMaxVersion;
            }
        }
        /// <summary>
        /// Returns "defaultMachineAddress". AttributeDefaultPublicMachineAddress is the public
        /// variant.
        /// </summary>
        internal static string AttributeDefaultMachineAddress
        {
            get
            {
                return _attributeDefaultMachineAddress;
            }
        }
        internal static string AttributeDefaultPublicMachineAddress
        {
            get
            {
                return _attributeDefaultPublicMachineAddress;
            }
        }

        internal static string AttributePath
        {
            get
            {
                return _attributePath;
            }
        }

        internal static string AttributeMetaData
        {
            get
            {
                return _attributeMetaData;
            }
        }

        internal static string AttributeCompressionType
        {
            get
            {
                return _attributeCompressionType;
            }
        }

        internal static string AttributeMessageEncodingType
        {
            get
            {
                return _attributeMessageEncodingType;
            }
        }

        /// <summary>
        /// Same value as the DefaultParameters property, reached under a different name.
        /// </summary>
        internal static string AttributeDefaultParameters
        {
            get
            {
                return _attributeDefaultParameters;
            }
        }

        internal static string AttributePathFileRef
        {
            get
            {
                return _attributePathFileRef;
            }
        }

        internal static string AttributeExclude
        {
            get
            {
                return _attributeExclude;
            }
        }

        #endregion

        #region variables
        // Joker
        private const string _jokerApplicationName = "{$ApplicationName}";
        /// <summary>
        /// Starts and ends with braces. Passing this text to string.Format as a format string
        /// throws FormatException, because "{$" is not a valid format item.
        /// </summary>
        private const string _jokerApplicationVersion = "{$ApplicationVersion}";
        /// <summary>
        /// "{$*}" also contains braces, so the same string.Format rule as the tokens above applies.
        /// </summary>
        private const string _variableAll = "{$*}";
        /// <summary>
        /// Returns the literal token, braces included. Any replacement has to search for this exact
        /// text.
        /// </summary>
        internal static string JokerApplicationName
        {
            get
            {
                return _jokerApplicationName;
            }
        }
        internal static string JokerApplicationVersion
        {
            get
            {
                return _jokerApplicationVersion;
            }
        }
        internal static string VariableAll
        {
            get
            {
                return _variableAll;
            }
        }
        #endregion

        #region nom de fichier

        /// <summary>
        /// The names below contain no directory part, so a path has to be added wherever a file
        /// location is needed.
        /// </summary>
        private const string _fileBindings = "Wcf.Bindings.Config";
        private const string _fileBehaviors = "Wcf.Behaviors.Config";
        private const string _fileClient = "Wcf.Client.Config";
        private const string _fileConsume = "Wcf.Consume.Config";
        private const string _fileService = "Wcf.Services.Config";
        /// <summary>
        /// The client and service key file names differ only by "Client" versus "Service".
        /// </summary>
        private const string _fileClientHashKeys = "Wcf.Client.Keys.Config";
        private const string _fileServiceHashKeys = "Wcf.Service.Keys.Config";
        private const string _fileApplicationConfig = "Wcf.Application.Config";
        private const string _fileHostConfig = "Wcf.Host.Config";
        private const string _fileClientAssembliesContracts = "Wcf.Client.AssembliesContracts.Config";
        private const string _fileServiceAssembliesContracts = "Wcf.Consume.AssembliesContracts.Config";
        /// <summary>
        /// Has no ".Config" suffix. FrameWorkConfigurationFile appends one, which produces the same
        /// text as _frameWorkConfigurationFileForUnitTest.
        /// </summary>
        private const string _frameWorkConfigurationFile = ".ServiceModel.Framework";
        private const string _frameWorkConfigurationFileForUnitTest = ".ServiceModel.Framework.Config";
        /// <summary>
        /// Begins with a dot, so concatenating a stem such as "Shop" gives
        /// "Shop.ServiceModel.Application.Config".
        /// </summary>
        private const string _applicationConfigurationFile = ".ServiceModel.Application.Config";
        /// <summary>
        /// Starts with a dot like the application file name, so a stem added in front gives, for
        /// example, "Shop.ServiceModel.Setup.Config".
        /// </summary>
        private const string _setupConfigurationFile = ".ServiceModel.Setup.Config";
        private const string _fileConfigurationConfig = "Wcf.Configuration.Config";
        /// <summary>
        /// A composite format string exposed as an internal const, without a property. For example,
        /// string.Format(ClientSpecificConfigFileName, "Sales") gives "Wcf.Client.Sales.Config".
        /// </summary>
        internal const string ClientSpecificConfigFileName = "Wcf.Client.{0}.Config";
        /// <summary>
        /// Same format pattern: string.Format(ApplicationSpecificConfigFileName, "Sales") gives
        /// "Wcf.App.Sales.Config". A call with no argument throws FormatException.
        /// </summary>
        internal const string ApplicationSpecificConfigFileName = "Wcf.App.{0}.Config";

        /// <summary>
        /// Like every file property here, returns a bare file name without a directory.
        /// </summary>
        internal static string FileBindings
        {
            get
            {
                return _fileBindings;
            }
        }
        internal static string FileBehaviors
        {
            get
            {
                return _fileBehaviors;
            }
        }
        internal static string FileClient
        {
            get
            {
                return _fileClient;
            }
        }
        internal static string FileConsume
        {
            get
            {
                return _fileConsume;
            }
        }
        internal static string FileService
        {
            get
            {
                return _fileService;
            }
        }
        internal static string FileConfigurationConfig
        {
            get
            {
                return _fileConfigurationConfig;
            }
        }
        internal static string FrameWorkConfigurationFile
        {
            get
            {
                // Builds the name from the constant plus fixed text: ".ServiceModel.Framework" +
                // ".Config" gives ".ServiceModel.Framework.Config".
                return $"{_frameWorkConfigurationFile}{".Config"}";
            }
        }
        /// <summary>
        /// Returns exactly the text that FrameWorkConfigurationFile builds,
        /// ".ServiceModel.Framework.Config".
        /// </summary>
        internal static string FrameWorkConfigurationFileForUnitTest
        {
            get
            {
                return _frameWorkConfigurationFileForUnitTest;
            }
        }
        internal static string ApplicationConfigurationFile
        {
            get
            {
                return _applicationConfigurationFile;
            }
        }
        internal static string SetupConfigurationFile
        {
            get
            {
                return _setupConfigurationFile;
            }
        }
        internal static string FileClientHashKeys
        {
            get
            {
                return _fileClientHashKeys;
            }
        }
        internal static string FileServiceHashKeys
        {
            get
            {
                return _fileServiceHashKeys;
            }
        }
        internal static string FileClientAssembliesContracts
        {
            get
            {
                return _fileClientAssembliesContracts;
            }
        }
        internal static string FileServiceAssembliesContracts
        {
            get
            {
                return _fileServiceAssembliesContracts;
            }
        }
        internal static string FileApplicationConfig
        {
            get
            {
                return _fileApplicationConfig;
            }
        }
        internal static string FileHostConfig
        {
            get
            {
                return _fileHostConfig;
            }
        }
        #endregion

        #region message d'exceptions
        // messages d'exceptions
        private const string _messageSpecificAddressNotAvailable = "une adresse spécifique a été renseigné mais il y a eu un pb, soit l'élément address est manquant, soit cet élément n'as pas de valeur.";
        /// <summary>
        /// Contains no format items, so it can be used as-is without string.Format.
        /// </summary>
        private const string _messageSpecificParameterNotAvailableException = "une addresse spécifique a été renseigné et rend donc obligatoire un parametre spécifique.";
        private const string _messageSpecificAddressWithRequestAppDirectory = "On ne peut pas spécifier à la fois une adresse spécifique et le flag requetAppDirectory sur un groupe de déploiement.";
        private const string _messageRequestAppDirectoryWithSameApplication = "On ne peut spécifier l'attribut 'requestAppDirectory' que sur des groupes de déploiement contenant une application tierce.";
        /// <summary>
        /// Also contains no format items. The text names the setup file and the application file as
        /// the two sources to compare.
        /// </summary>
        private const string _messageConfigurationConsistencyException = "il existe une incohérence entre le fichier de setup et le fichier applicatif. vérifiez que les deployGroup sont les mêmes dans les deux fichiers de configuration.";
        private const string _messageBindingNotExistException = "il n'y a aucun binding définit dans le fichier framework";
        /// <summary>
        /// Holds three format items and two "\n" line breaks: {0} is a type name, {1} a client
        /// configuration name and {2} a deployment mode. Formatting with fewer than three arguments
        /// throws FormatException.
        /// </summary>
        private const string _messageContractNotExistException = "Le type '{0}' ne fait pas partie des contrats de services configurés.\nVérifiez que la configuration cliente nommée '{1}' est bien deployée en mode '{2}' (fichier ServiceModel.Setup.Config).\nLe cas échéant, vérifiez que ce type de contrat est bien référencé par cette configuration cliente (fichier ServiceModel.Application.Config).";
        /// <summary>
        /// Holds one format item, {0}, for the address that has no service manager.
        /// </summary>
        private const string _messageServiceManagerNotFoundException = "Il n'existe aucun service manager pour l'addresse {0}.";
        /// <summary>
        /// Holds one format item, {0}, inside quotes, for the configuration file that was not
        /// found.
        /// </summary>
        private const string _messageWcfApplicationFileNotFound = "Le fichier de configuration WCF est introuvable : '{0}'.";
        private const string _messageConfigurationVersionException = "Il manque l'attribut 'version' dans le fichier XX.ServiceModel.Application.Config";
        /// <summary>
        /// Holds two format items: {0} is the deploymentGroup name and {1} the main application
        /// name. Both are needed when formatting.
        /// </summary>
        private const string _messageApplicationNameNotAvailable = "Le nom du deploymentGroup ({0}) ne correspond pas au nom de l'application principale ({1}). L'hebergeur de service ne peut pas heberger des services d'une autre application";
		/// <summary>
		/// Holds one format item, {0}, for the service name.
		/// </summary>
		private const string _messageMetaDataAtivation = "Les Metadonée ont été activé pour le service {0}, il est donc imposible d'exposer ce service autrement qu'en FAH.";

		internal static string MessageSpecificAddressNotAvailable
        {
            get
            {
                return _messageSpecificAddressNotAvailable;
            }
        }
        internal static string MessageSpecificParameterNotAvailableException
        {
            get
            {
                return _messageSpecificParameterNotAvailableException;
            }
        }
        internal static string MessageSpecificAddressWithRequestAppDirectory
        {
            get
            {
                return _messageSpecificAddressWithRequestAppDirectory;
            }
        }
        internal static string MessageRequestAppDirectoryWithSameApplication
        {
            get
            {
                return _messageRequestAppDirectoryWithSameApplication;
            }
        }
        internal static string MessageConfigurationConsistencyException
        {
            get
            {
                return _messageConfigurationConsistencyException;
            }
        }

        internal static string MessageConfigurationVersionException
        {
            get
            {
                return _messageConfigurationVersionException;
            }
        }

        internal static string MessageBindingNotExistException
        {
            get
            {
                return _messageBindingNotExistException;
            }
        }
        /// <summary>
        /// Returns the three-placeholder text unformatted. The caller supplies the type,
        /// configuration name and mode.
        /// </summary>
        internal static string MessageContractNotExistException
        {
            get
            {
                return _messageContractNotExistException;
            }
        }
        /// <summary>
        /// Returns text with one placeholder, which still has to be filled through string.Format.
        /// </summary>
        internal static string MessageServiceManagerNotFoundException
        {
            get
            {
                return _messageServiceManagerNotFoundException;
            }
        }
        /// <summary>
        /// Returns text with two placeholders, so two format arguments are needed.
        /// </summary>
        internal static string MessageApplicationNameNotAvailable
        {
            get
            {
                return _messageApplicationNameNotAvailable;
            }
        }
        internal static string MessageWcfApplicationFileNotFound
        {
            get
            {
                return _messageWcfApplicationFileNotFound;
            }
        }

		internal static string MessageMetaDataAtivation
		{
			get
			{
				return _messageMetaDataAtivation;
			}
		}
		#endregion 

		#region Messages - Comportements & Bindings by default

		//// messages d'information quand on est en mode debug
		internal const int IdApplicationDirectoryNotConfigured = 10001;
        /// <summary>
        /// Paired with IdApplicationDirectoryNotConfigured (10001). Unlike the other messages, this
        /// one is an internal const without a property.
        /// </summary>
        internal const string MsgApplicationDirectoryNotConfigured = "ApplicationDirectory is not configured for this application.";
        /// <summary>
        /// Neither 10002 nor 10003 has a matching Msg constant in this class. Their text has to
        /// come from elsewhere.
        /// </summary>
        internal const int IdCallToApplicationDirectoryCommunicationFail = 10002;
        internal const int IdCallToApplicationDirectoryResultFail = 10003;
        internal const int IdExternalServiceManagerContextFail = 10004;
        /// <summary>
        /// Paired with IdExternalServiceManagerContextFail (10004).
        /// </summary>
        internal const string MsgExternalServiceManagerContextFail = "ServiceHostApplication : CheckContext Fail";
        

        private const string _protocoleNetNamedPipe = "net.pipe://";
        private const string _protocoleNetTcp = "net.tcp://";
        private const string _protocoleHttp = "http://";
        /// <summary>
        /// Differs from _protocoleHttp only by the "s". A StartsWith test against "http" alone
        /// would therefore also match https addresses.
        /// </summary>
        private const string _protocoleHttps = "https://";
        /// <summary>
        /// Stored as text, so renaming or moving this interface does not update the value.
        /// </summary>
        private const string _serviceManagerContract = "Lanlavik.ServiceModel.Activation.IServiceManager";
        /// <summary>
        /// Also a namespace-qualified type name held as text, without an assembly name.
        /// </summary>
        private const string _serviceManagerImplementation = "Lanlavik.ServiceModel.Activation.ServiceManager";
        /// <summary>
        /// The IIS variant differs from _serviceManagerImplementation only by its "IIS" suffix.
        /// </summary>
        private const string _serviceManagerImplementationIIS = "Lanlavik.ServiceModel.Activation.ServiceManagerIIS";
        private const string _serviceManager = "ServiceManager";
        private const string _defaultServiceBehavior = "defaultServiceBehavior";
        /// <summary>
        /// A plain word, not a URI. Comparing an address against it needs this exact text.
        /// </summary>
        private const string _unspecifiedAddress = "unspecified";
        /// <summary>
        /// The http and https behavior names differ only by their final letter.
        /// </summary>
        private const string _metaDataServiceBehaviorHttp = "metadataServiceBehaviorHttp";
        private const string _metaDataServiceBehaviorHttps = "metadataServiceBehaviorHttps";
        private const string _serviceBehaviorServiceManager = "serviceBehaviorServiceManager";
        /// <summary>
        /// Holds the standard WCF binding name "basicHttpBinding", exposed through FahBinding.
        /// </summary>
        private const string _fahBinding = "basicHttpBinding";
        /// <summary>
        /// Holds the standard WCF binding name "webHttpBinding".
        /// </summary>
        private const string _webHttpBinding = "webHttpBinding";


        /// <summary>
        /// Returns the prefix including "://".
        /// </summary>
        internal static string ProtocoleNetNamedPipe
        {
            get
            {
                return _protocoleNetNamedPipe;
            }
        }
        internal static string ProtocoleNetTcp
        {
            get
            {
                return _protocoleNetTcp;
            }
        }
        internal static string ProtocoleHttp
        {
            get
            {
                return _protocoleHttp;
            }
        }
        internal static string ProtocoleHttps
        {
            get
            {
                return _protocoleHttps;
            }
        }
        /// <summary>
        /// Returns the interface name as text. Nothing ties it to the actual type at compile time.
        /// </summary>
        internal static string ServiceManagerContract
        {
            get
            {
                return _serviceManagerContract;
            }
        }
        internal static string ServiceManagerImplementation
        {
            get
            {
                return _serviceManagerImplementation;
            }
        }
        internal static string ServiceManagerImplementationIIS
        {
            get
            {
                return _serviceManagerImplementationIIS;
            }
        }
        internal static string ServiceManager
        {
            get
            {
                return _serviceManager;
            }
        }
        internal static string DefaultServiceBehavior
        {
            get
            {
                return _defaultServiceBehavior;
            }
        }
        internal static string UnspecifiedAddress
        {
            get
            {
                return _unspecifiedAddress;
            }
        }
        internal static string MetaDataServiceBehaviorHttp
        {
            get
            {
                return _metaDataServiceBehaviorHttp;
            }
        }
        internal static string MetaDataServiceBehaviorHttps
        {
            get
            {
                return _metaDataServiceBehaviorHttps;
            }
        }
        internal static string ServiceBehaviorServiceManager
        {
            get
            {
                return _serviceBehaviorServiceManager;
            }
        }
        /// <summary>
        /// The property name differs from its value, "basicHttpBinding".
        /// </summary>
        internal static string FahBinding
        {
            get
            {
                return _fahBinding;
            }
        }
        internal static string WebHttpBinding
        {
            get
            {
                return _webHttpBinding;
            }
        }

        #endregion

        #region "Configuration Type"

        /// <summary>
        /// Returns "{Universel}", braces included. As a string.Format format string it throws
        /// FormatException, because "Universel" is not a numeric index.
        /// </summary>
        internal static string ConfigurationTypeUniversel
        {
            get
            {
                return _configurationTypeUniversel;
            }
        }

        private const string _configurationTypeUniversel = "{Universel}";

        #endregion
    }
}
