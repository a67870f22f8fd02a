using Lanlavik.Configuration;
using Lanlavik.Data;
using Lanlavik.IO;
using Lanlavik.ServiceModel.Configuration.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Lanlavik.ServiceModel.Configuration
{
	/// <summary>
	/// Class used to deploy WCF configurations.
	/// </summary>
	public class ConfigurationDeployment
	{
		/// <summary>
		/// Folder the three source setup files are read from when no other source path is given.
		/// </summary>
		private static readonly string _rootConfigFile = PathUtils.GetCurrentAssemblyPath();
		/// <summary>
		/// Static, so the last deployment, client or server, decides which application file
		/// ApplicationInformations reads.
		/// </summary>
		private static string _pathApplicationConfigFile = string.Empty;
		private IList<ClientDeployment> _clientDeploymentCollection = null;
		private Dictionary<string, ApplicationParameter> _clientApplicationParameterCollection = null;
		private IList<ServerDeployment> _serverDeploymentCollection = null;
		private Dictionary<string, ApplicationParameter> _serverApplicationParameterCollection = null;
		/// <summary>
		/// Cached on first read of ApplicationInformations and never cleared by a later deployment,
		/// so a redeploy with another prefix keeps the first values until the setter resets it.
		/// </summary>
		internal static ApplicationDescription _applicationInformations = null;

		private readonly IEnumerable<CustomConfigurationDeployment> _customConfigurationDeployments;

		private static ConfigurationDeployment _defaultInstance;

		private static ConfigurationDeployment _instance;

		/// <summary>
		/// Gets instance of ConfigurationDeployment class.
		/// </summary>
		public static ConfigurationDeployment Instance
		{
			get
			{
				// A registered instance always wins over the default, so calls made before
				// registration get a different object than calls made after it.
				if (_instance == null)
				{
					// No registered configuration deployment: we take the default one.
					// Normally this happens if you don't use MWC 3.0.
					if (_defaultInstance == null)
					{
						// The default instance asks the dispatcher for its protocol deployers at
						// construction, so only factories registered by then are used.
						_defaultInstance = new ConfigurationDeployment();
					}
					return _defaultInstance;
				}
				else
				{
					return _instance;
				}
			}
		}

		internal static void RegisterConfigurationDeployment(ConfigurationDeployment instance)
		{
			_instance = instance;
		}

		/// <summary>
		/// Stops at the first deployer whose callback returns false; both callers always return
		/// true, so every deployer runs, in dispatcher order.
		/// </summary>
		private void InvokeForEachProtocolType(Func<CustomConfigurationDeployment, bool> forEachAction)
		{
			foreach (var customConfigurationDeployment in _customConfigurationDeployments)
			{
				if (!forEachAction(customConfigurationDeployment))
				{
					break;
				}
			}
		}

		internal static string PathApplicationConfigFile
		{
			get { return _pathApplicationConfigFile; }
			private set { _pathApplicationConfigFile = value; }
		}

		/// <summary>
		/// Permet de récupérer les informations pour l'application en cours depuis le fichier
		/// de configuration support.
		/// </summary>
		/// <remarks>
		/// Doit absolument etre appelé après le chargement de la configuration support.
		/// </remarks>
		public static ApplicationDescription ApplicationInformations
		{
			get
			{
				if (_applicationInformations == null)
				{
					// An empty path means no DeployClientConfiguration or
					// DeployServerConfiguration call has run yet.
					if (string.IsNullOrEmpty(PathApplicationConfigFile))
					{
						throw new NullReferenceException("It must first deploy the configuration before using this method !!");
					}
					//recherche du rootPath (chaine /Apl/BackOffice)
					string INT_RootBasePath = Directory.GetParent(PathUtils.GetPhysicalPath(PathUtils.GetCurrentAssemblyPath())).FullName;

					// The object is cached before the file is read, so if reading throws, later
					// calls return this partly filled object instead of reading again.
					_applicationInformations = new ApplicationDescription("XX", INT_RootBasePath);
					var reader = new XmlTextReader(PathApplicationConfigFile);
					// A null resolver keeps external entities and DTDs from being fetched while
					// parsing.
					reader.XmlResolver = null;
					while (reader.Read())
					{
						// Only the first "application" element counts, and the name is matched
						// ignoring case under the current culture.
						if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("application", StringComparison.CurrentCultureIgnoreCase))
						{
							_applicationInformations.ApplicationName = reader[ConstClass.AttributeName];
							_applicationInformations.Version = reader[ConstClass.AttributeVersion];
							_applicationInformations.VersionBaseMin = reader[ConstClass.AttributeVersionBaseMin];
							_applicationInformations.VersionBaseMax = reader[ConstClass.AttributeVersionBaseMax];
							// Missing mobile synchro attributes become empty strings; missing
							// name, version or base version attributes stay null.
							_applicationInformations.MobileSynchroVersion = (reader[ConstClass.AttributeMobileSynchroVersion] == null) ? String.Empty : reader[ConstClass.AttributeMobileSynchroVersion];
							_applicationInformations.MobileSynchroMinVersion = (reader[ConstClass.AttributeMobileSynchroMinVersion] == null) ? String.Empty : reader[ConstClass.AttributeMobileSynchroMinVersion];
							_applicationInformations.MobileSynchroMaxVersion = (reader[ConstClass.AttributeMobileSynchroMaxVersion] == null) ? String.Empty : reader[ConstClass.AttributeMobileSynchroMaxVersion];
							break;
						}
					}
				}
				return ConfigurationDeployment._applicationInformations;
			}
			[Browsable(false)]
			set { _applicationInformations = value; }
		}

		/// <summary>
		/// Liste des configurations client deployés.
		/// </summary>
		internal IList<ClientDeployment> ClientDeploymentCollection
		{
			get
			{
				if (_clientDeploymentCollection == null)
				{
					_clientDeploymentCollection = new List<ClientDeployment>();
				}
				return _clientDeploymentCollection;
			}
		}

		/// <summary>
		/// Liste des params projet déployés coté client.
		/// </summary>
		internal Dictionary<string, ApplicationParameter> ClientApplicationParameterCollection
		{
			get
			{
				if (_clientApplicationParameterCollection == null)
				{
					_clientApplicationParameterCollection = new Dictionary<string, ApplicationParameter>();
				}
				return _clientApplicationParameterCollection;
			}
		}

		/// <summary>
		/// Liste des configurations serveurs déployés.
		/// </summary>
		internal IList<ServerDeployment> ServerDeploymentCollection
		{
			get
			{
				if (_serverDeploymentCollection == null)
				{
					_serverDeploymentCollection = new List<ServerDeployment>();
				}
				return _serverDeploymentCollection;
			}
		}

		/// <summary>
		/// Liste des params projet déployés coté serveur.
		/// </summary>
		internal Dictionary<string, ApplicationParameter> ServerApplicationParameterCollection
		{
			get
			{
				if (_serverApplicationParameterCollection == null)
				{
					_serverApplicationParameterCollection = new Dictionary<string, ApplicationParameter>();
				}
				return _serverApplicationParameterCollection;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationDeployment"/> class.
		/// </summary>
		public ConfigurationDeployment()
		{
			_customConfigurationDeployments = ConfigurationDispatcher.GetCustomConfigurationDeploymentList(this);
		}

		/// <summary>
		/// Returns null when no deployer handles the protocol; with duplicates, the first one in
		/// dispatcher order.
		/// </summary>
		internal CustomConfigurationDeployment this[ProtocolType protocolType]
		{
			get { return _customConfigurationDeployments.FirstOrDefault(config => config.ProtocolType == protocolType); }
		}

		/// <summary>
		/// Renvoi true si les fichiers de configuration existent dans l'application SUPPORT
		/// </summary>
		/// <param name="configFilePrefix">The config file prefix.</param>
		/// <returns></returns>
		public static bool ConfigurationFilesExist(string configFilePrefix)
		{
			var pathRootConfig = _rootConfigFile;
			// Le dernier caractčre peut ne pas ętre un slash/antislash
			if (!pathRootConfig.EndsWith("\\", StringComparison.Ordinal)) pathRootConfig += "\\";
			string pathFrameWorkConfigFile = pathRootConfig + configFilePrefix + ConstClass.FrameWorkConfigurationFile;
			string pathApplicationConfigFile = pathRootConfig + configFilePrefix + ConstClass.ApplicationConfigurationFile;
			string pathSetupConfigFile = pathRootConfig + configFilePrefix + ConstClass.SetupConfigurationFile;
			// True only when all three files exist; a missing setup file alone is enough to return
			// false.
			return File.Exists(pathFrameWorkConfigFile) && File.Exists(pathApplicationConfigFile) && File.Exists(pathSetupConfigFile);
		}

		/// <summary>
		/// Renvoi la liste des configurations clients installées.
		/// </summary>
		/// <param name="configFilePrefix">The config file prefix.</param>
		/// <returns></returns>
		public static InstalledClientConfigurationsCollection GetInstalledClientConfigurations(string configFilePrefix)
		{
			// Only the setup file is needed here, unlike ConfigurationFilesExist, which wants all
			// three.
			string pathSetupConfigFile = Path.Combine(_rootConfigFile, configFilePrefix + ConstClass.SetupConfigurationFile);
			if (!File.Exists(pathSetupConfigFile))
			{
				// Null, not an empty collection, when the setup file is missing; an empty
				// collection means the file has no client configuration nodes.
				return null;
			}
			else
			{
				var col = new InstalledClientConfigurationsCollection();
				var xmlDoc = ConfigurationReader.LoadXmlConfigFile(pathSetupConfigFile);
				var nodeClientConfigurationCollection = xmlDoc.DocumentElement.SelectNodes(".//" + ConstClass.ItemClientConfiguration);
				if (nodeClientConfigurationCollection != null)
				{
					foreach (var nodeClientConfiguration in nodeClientConfigurationCollection)
					{
						// Throws when either attribute is missing or the type name is not a
						// ConfigurationType member; Enum.Parse is case-sensitive here.
						col.Add(new InstalledClientConfiguration
						{
							ConfigurationName = ((XmlNode)nodeClientConfiguration).Attributes[ConstClass.AttributeRef].Value,
							ConfigurationType = (ConfigurationType)Enum.Parse(typeof(ConfigurationType), ((XmlNode)nodeClientConfiguration).Attributes[ConstClass.AttributeConfigurationType].Value)
						});
					}
				}
				return col;
			}
		}

		/// <summary>
		/// The check order decides which missing file is reported: framework, then application,
		/// then setup.
		/// </summary>
		private static void CheckConfigFiles(string pathFrameWorkConfigFile, string pathApplicationConfigFile, string pathSetupConfigFile)
		{
			if (!File.Exists(pathFrameWorkConfigFile))
			{
				throw new FileNotFoundException("Impossible de trouver le fichier de configuration " + pathFrameWorkConfigFile);
			}
			if (!File.Exists(pathApplicationConfigFile))
			{
				throw new FileNotFoundException("Impossible de trouver le fichier de configuration " + pathApplicationConfigFile);
			}
			if (!File.Exists(pathSetupConfigFile))
			{
				throw new FileNotFoundException("Impossible de trouver le fichier de configuration " + pathSetupConfigFile);
			}

		}

		private static ConfigurationReader GetConfigurationReader(string pathFrameWorkConfigFile, string pathApplicationConfigFile, string pathSetupConfigFile)
		{
			// The constructor takes the paths in the reverse order of this method's parameters:
			// setup, application, framework.
			var configReader = new ConfigurationReader(pathSetupConfigFile, pathApplicationConfigFile, pathFrameWorkConfigFile);
			return configReader;
		}

		#region Client

		/// <summary>
		/// Deploies client configuration and create output files in 'Datas\Config' directory.
		/// </summary>
		/// <param name="configFilePrefix">The config file prefix.</param>
		public void DeployClientConfiguration(string configFilePrefix)
		{
			DeployClientConfiguration(configFilePrefix, _rootConfigFile);
		}

		/// <summary>
		/// Deploies client configuration and create output files in 'Datas\Config' directory.
		/// </summary>
		/// <param name="configFilePrefix">The config file prefix.</param>
		/// <param name="pathSourceConfigFiles">The path source config files.</param>
		public void DeployClientConfiguration(string configFilePrefix, string pathSourceConfigFiles)
		{
			// Only the client part of the setup parameters is checked; the three-argument overload
			// used next does no such check.
			if (SetupParameters.Default.Client.ApplicationParamsDirectoryPath != null)
			{
				DeployClientConfiguration(configFilePrefix, pathSourceConfigFiles, string.Empty);
			}
			else
			{
				throw new SetupParameterConfigNotFoundException("Le fichier Parameter.Setup.Config dans la partie 'Client' n'existe pas ou est incorrecte");
			}
		}

		/// <summary>
		/// Deploies client configuration and create output files in the specified destination directory.
		/// </summary>
		/// <param name="configFilePrefix">The config file prefix.</param>
		/// <param name="pathSourceConfigFiles">The path source config files.</param>
		/// <param name="pathDestination">The path destination.</param>
		public void DeployClientConfiguration(string configFilePrefix, string pathSourceConfigFiles, string pathDestination)
		{
			DeployClientConfiguration(configFilePrefix, pathSourceConfigFiles, pathDestination, string.Empty, string.Empty);
		}

		/// <summary>
		/// Deploies client configuration and create output files in the specified destination directory.
		/// The trace service also.
		/// </summary>
		/// <param name="configFilePrefix">The config file prefix.</param>
		/// <param name="pathSourceConfigFiles">The path source config files.</param>
		/// <param name="pathDestination">The path destination.</param>
		/// <param name="pathServiceTrace">Service trace path.</param>
		public void DeployClientConfiguration(string configFilePrefix, string pathSourceConfigFiles, string pathDestination, string pathServiceTrace)
		{
			DeployClientConfiguration(configFilePrefix, pathSourceConfigFiles, pathDestination, pathServiceTrace, string.Empty);
		}

		/// <summary>
		/// Deploies client configuration and create output files in 'Datas\Config' directory.
		/// The trace service also.
		/// </summary>
		/// <param name="configFilePrefix">The config file prefix.</param>
		/// <param name="pathServiceTrace">Service trace path.</param>
		public void DeployClientConfigurationWithServiceTrace(string configFilePrefix, string pathServiceTrace)
		{
			DeployClientConfigurationWithServiceTrace(configFilePrefix, pathServiceTrace, string.Empty);
		}

		/// <summary>
		/// Deploies client configuration and create output files in 'Datas\Config' directory.
		/// The trace service also.
		/// Specify the application name.
		/// </summary>
		/// <param name="configFilePrefix">The config file prefix.</param>
		/// <param name="pathServiceTrace">Service trace path.</param>
		/// <param name="configFile">The config file.</param>
		public void DeployClientConfigurationWithServiceTrace(string configFilePrefix, string pathServiceTrace, string configFile)
		{
			if (SetupParameters.Default.Client.ApplicationParamsDirectoryPath != null)
			{
				// Always reads from the assembly folder and passes an empty destination to the
				// deployers.
				DeployClientConfiguration(configFilePrefix, _rootConfigFile, string.Empty, pathServiceTrace, configFile);
			}
			else
			{
				throw new SetupParameterConfigNotFoundException("Le fichier Parameter.Setup.Config dans la partie 'Client' n'existe pas ou est incorrecte");
			}
		}

		/// <summary>
		/// Deploies client configuration and create output files in the specified destination directory.
		/// The trace service also.
		/// Specify the application name.
		/// </summary>
		/// <param name="configFilePrefix">The config file prefix.</param>
		/// <param name="pathSourceConfigFiles">The path source config files.</param>
		/// <param name="pathDestination">The path destination.</param>
		/// <param name="pathServiceTrace">Service trace path.</param>
		/// <param name="appConfigFilePath">The application config file path</param>
		public void DeployClientConfiguration(string configFilePrefix, string pathSourceConfigFiles, string pathDestination, string pathServiceTrace, string appConfigFilePath)
		{
			// Si le fichier "App.Config" de l'exe client existe on l'utilise par défaut sinon 
			// on aura une erreur du style "Could not load enum value for NameID."
			if (String.IsNullOrEmpty(appConfigFilePath))
			{
				// With no entry assembly, as under some hosts, the null reference falls into this
				// catch and deployment goes on with no app config.
				try
				{
					var entryAssembly = Assembly.GetEntryAssembly();
					var codeBase = (new Uri(entryAssembly.CodeBase)).LocalPath;
					appConfigFilePath = String.Format(CultureInfo.InvariantCulture, "{0}.config", codeBase);
				}
				catch (Exception)
				{
					appConfigFilePath = String.Empty;
				}
			}
			// Si jamais le fichier n'existe pas, je remets la variable ŕ string.Empty pour gérer la suite
			if (!File.Exists(appConfigFilePath))
			{
				appConfigFilePath = String.Empty;
			}

			var pathFrameWorkConfigFile = Path.Combine(pathSourceConfigFiles, configFilePrefix + ConstClass.FrameWorkConfigurationFile);
			// Sets the static path before the files are checked, so a failed check still changes
			// what ApplicationInformations would later read.
			PathApplicationConfigFile = Path.Combine(pathSourceConfigFiles, configFilePrefix + ConstClass.ApplicationConfigurationFile);
			var pathSetupConfigFile = Path.Combine(pathSourceConfigFiles, configFilePrefix + ConstClass.SetupConfigurationFile);

			CheckConfigFiles(pathFrameWorkConfigFile, PathApplicationConfigFile, pathSetupConfigFile);
			ConfigurationReader configurationReader = GetConfigurationReader(pathFrameWorkConfigFile, PathApplicationConfigFile, pathSetupConfigFile);
			configurationReader.LoadConfig();

			// Cleared each run so redeploying replaces earlier entries instead of appending.
			ClientDeploymentCollection.Clear();
			foreach (ClientDeployment item in configurationReader.DeploymentConfigurationCollection.Where(item => item is ClientDeployment))
			{
				ClientDeploymentCollection.Add(item);
			}

			ClientApplicationParameterCollection.Clear();
			foreach (var parameterName in configurationReader.ApplicationParameterCollection.Keys)
			{
				// Add throws on duplicate keys; the source dictionary already makes keys unique,
				// so after Clear none can clash.
				ClientApplicationParameterCollection.Add(parameterName, configurationReader.ApplicationParameterCollection[parameterName]);
			}

			CreateClientConfigFiles(pathDestination, pathServiceTrace, appConfigFilePath, pathFrameWorkConfigFile, pathSetupConfigFile, configurationReader);
		}

		private void CreateClientConfigFiles(string pathDestination, string pathServiceTrace, string appConfigFilePath, string pathFrameWorkConfigFile, string pathSetupConfigFile, ConfigurationReader configurationReader)
		{
			InvokeForEachProtocolType(configurationDeployment =>
			                          {
			                          	configurationDeployment.CreateClientConfigurationFiles(pathDestination, pathServiceTrace, appConfigFilePath, pathFrameWorkConfigFile, pathSetupConfigFile, configurationReader);
			                          	return true;
			                          });
		}

		#endregion

		#region Server

		internal void DeployServerConfiguration(string configFilePrefix, TypeHost typeHost)
		{
			DeployServerConfiguration(configFilePrefix, _rootConfigFile, typeHost);
		}

		internal void DeployServerConfiguration(string configFilePrefix, string pathSourceConfigFiles, TypeHost typeHost)
		{
			// Le dernier caractčre peut ne pas ętre un slash/antislash
			if (!pathSourceConfigFiles.EndsWith("\\", StringComparison.Ordinal)) pathSourceConfigFiles += "\\";
			var pathFrameWorkConfigFile = pathSourceConfigFiles + configFilePrefix + ConstClass.FrameWorkConfigurationFile;
			PathApplicationConfigFile = pathSourceConfigFiles + configFilePrefix + ConstClass.ApplicationConfigurationFile;
			var pathSetupConfigFile = pathSourceConfigFiles + configFilePrefix + ConstClass.SetupConfigurationFile;

			CheckConfigFiles(pathFrameWorkConfigFile, PathApplicationConfigFile, pathSetupConfigFile);
			var configurationReader = GetConfigurationReader(pathFrameWorkConfigFile, PathApplicationConfigFile, pathSetupConfigFile);
			configurationReader.LoadConfig();

			ServerDeploymentCollection.Clear();
			foreach (ServerDeployment item in configurationReader.DeploymentConfigurationCollection.Where(item => item is ServerDeployment))
			{
				ServerDeploymentCollection.Add(item);
			}

			ServerApplicationParameterCollection.Clear();
			foreach (var parameterName in configurationReader.ApplicationParameterCollection.Keys)
			{
				ServerApplicationParameterCollection.Add(parameterName, configurationReader.ApplicationParameterCollection[parameterName]);
			}

			// Server deployers get no destination, trace or app config path; they work only from
			// the host type and source files.
			CreateServerConfigFiles(typeHost, pathFrameWorkConfigFile, pathSetupConfigFile, configurationReader);
		}

		private void CreateServerConfigFiles(TypeHost typeHost, string pathFrameWorkConfigFile, string pathSetupConfigFile, ConfigurationReader configurationReader)
		{
			InvokeForEachProtocolType(configurationDeployment =>
			                          {
			                          	configurationDeployment.CreateServerConfigurationFiles(typeHost, pathFrameWorkConfigFile, pathSetupConfigFile, configurationReader);
			                          	return true;
			                          });
		}

		#endregion
	}
}
