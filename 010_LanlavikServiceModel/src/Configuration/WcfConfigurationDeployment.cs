using Lanlavik.Configuration;
using Lanlavik.ServiceModel.Configuration.Internal;
using Lanlavik.ServiceModel.Runtime;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Lanlavik.ServiceModel.Configuration
{
  /// <summary>
  /// Classe de création des fichiers de configuration relatifs aux services du protocole Wcf :
  /// Poste : SetitupParameters.Default.Client.ApplicationParamsDirectoryPath 
  /// Serveur : SetupParameters.Default.Service.ServicesParamsDirectoryPath 
  /// </summary>
  public class WcfConfigurationDeployment : CustomConfigurationDeployment
  {
    #region const
    const string _fullNameAttribute = "fullName";
    const string _AssemblyElement = "Assembly";
    const string _frameworkElement = "Framework";
    const string _applicationElement = "Application";
    const string _setupElement = "Setup";
    const string _serviceTraceElement = "ServiceTrace";
    const string _appConfigElement = "AppConfig";

    const string _resApplicationConfig = "Lanlavik.ServiceModel.Configuration.Ressources.Wcf.Application.Config.xml";
    const string _resHostConfig = "Lanlavik.ServiceModel.Configuration.Ressources.Wcf.Host.Config.xml";
    const string _resClientKeysConfig = "Lanlavik.ServiceModel.Configuration.Ressources.Wcf.Client.Keys.Config.xml";
    const string _resServiceKeysConfig = "Lanlavik.ServiceModel.Configuration.Ressources.Wcf.Service.Keys.Config.xml";
    const string _resServiceTraceSystemDiagnosticConfig = "Lanlavik.ServiceModel.Configuration.Ressources.Wcf.ServiceTrace.System.Diagnostic.Config.xml";
    const string _resServiceTraceServiceModelDiagnosticConfig = "Lanlavik.ServiceModel.Configuration.Ressources.Wcf.ServiceTrace.ServiceModel.Diagnostic.Config.xml";
    const string _behaviorsConfigSourceParam = "@BehaviorsConfigSource";
    const string _bindingConfigSourceParam = "@BindingsConfigSource";
    const string _clientConfigSourceParam = "@ClientConfigSource";
    const string _servicesConfigSourceParam = "@ServicesConfigSource";
    const string _consumeConfigSourceParam = "@ConsumeConfigSource";
    const string _serviceTraceSystemDiagnosticParam = "@ServiceTraceSystemDiagnostic";
    const string _serviceTraceServiceModelDiagnosticParam = "@ServiceTraceServiceModelDiagnostic";
    const string _appConfigParam = "@AppConfig";
    const string _serviceModelAssemblyFullNameParam = "@ServiceModelAssemblyFullName";
    const string _hashcodeFrameworkParam = "@HashcodeFramework";
    const string _hashcodeApplicationParam = "@HashcodeApplication";
    const string _hashcodeSetupParam = "@HashcodeSetup";
    const string _pathnameServiceTraceParam = "@PathnameServiceTrace";
    const string _hashcodeAppConfig = "@HashcodeAppConfig";
    const string _includeParam = "@IncludeSection";
    const string _includeElement = "Include";
    const string _pathIncludeAttribute = "path";
    const string _optionalIncludeAttribute = "optional";
    const string _hashIncludeAttrubute = "hash";
    const string _serviceTraceLogFileParam = "@ServiceTraceLogFile";
    #endregion

    #region Fields
    static bool? _splitClientConfigFile;
    internal static bool SplitClientConfigFileDefaultValue;
    #endregion

    #region Constructor
    /// <summary>
    /// Méthode d'instanciation de la class de deployment de configuration du protocol Wcf.
    /// </summary>
    /// <param name="configurationDeployment"></param>
    /// <param name="protocolType"></param>
    public WcfConfigurationDeployment(ConfigurationDeployment configurationDeployment, ProtocolType protocolType)
      : base(configurationDeployment, protocolType)
    {

    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Renvoie le fichier de configuration d'une application.
    /// </summary>
    public static string FileApplicationConfig
    {
      get { return ConstClass.FileApplicationConfig; }
    }

    /// <summary>
    /// Returns  True if any WCF service or client in the setup will be deployed into a specific WCF config file.
    /// </summary>
    public static bool SplitClientConfigFile
    {
      get
      {
        // The setting is read once and cached for the process lifetime; later changes to the setup
        // need a restart to take effect.
        if (_splitClientConfigFile == null)
        {
          _splitClientConfigFile = InitSplitClientConfigFile();
        }
        return _splitClientConfigFile.Value;
      }
    }

    static string FileNameAssembliesContracts
    {
      get
      {
        var fileName = "";
        var serviceParameters =  ServiceParametersBase.Parameters;
        if (serviceParameters != null)
        {
          // The cast assumes the registered parameters derive from StandardServiceParametersBase;
          // with no parameters the file name stays empty and the contract list is treated as
          // absent.
          var parameters = (StandardServiceParametersBase)ServiceParametersBase.Parameters;
          if (parameters.Side == Side.Client)
            fileName = Path.Combine(WcfConfiguration.GetWcfConfigurationParamPath(Side.Client), ConstClass.FileClientAssembliesContracts);
          else
            fileName = Path.Combine(WcfConfiguration.GetWcfConfigurationParamPath(Side.Service), ConstClass.FileServiceAssembliesContracts);
        }

        return fileName;
      }
    }

    static bool InitSplitClientConfigFile()
    {
      bool retSplitClientConfigFile = false;
      // An empty or non-boolean setting falls back to SplitClientConfigFileDefaultValue instead of
      // false.
      if ( !string.IsNullOrWhiteSpace(SetupParameters.Default.Client.SplitWcfClientConfigFile) &&
           bool.TryParse(SetupParameters.Default.Client.SplitWcfClientConfigFile, out retSplitClientConfigFile))
      {
        return retSplitClientConfigFile;
      }
      else
      {
        return SplitClientConfigFileDefaultValue;
      }
    }

    /// <summary>
    /// Returns parameter directory for WCF client files:
    /// SetupParameters.Default.Client.ApplicationParamsDirectoryPath
    /// </summary>
    public static string WcfClientParamsDirectory
    {
      get { return WcfConfiguration.GetWcfParamsDirectory(SetupParameters.Default.Client.ApplicationParamsDirectoryPath); }
    }

    /// <summary>
    /// Returns parameter directory for WCF services files:
    /// SetupParameters.Default.Service.ServicesParamsDirectoryPath
    /// </summary>
    public static string WcfServiceParamsDirectory
    {
      get { return WcfConfiguration.GetWcfParamsDirectory(SetupParameters.Default.Service.ServicesParamsDirectoryPath); }
    }

    #endregion

    #region Private methods

    static void CreateWcfApplicationConfigFile(string targetFilePath, string serviceTraceFilePath, string appConfigFilePath)
    {
      var param = BuildWcfApplicationConfigFileParams(appConfigFilePath, serviceTraceFilePath);
      CreateWcfApplicationConfigFile(param, targetFilePath);

      // On met à jour la configuration.
      System.Diagnostics.Trace.Refresh();
      ConfigurationManager.RefreshSection("system.serviceModel/diagnostics");
      ConfigurationManager.RefreshSection("appSettings");
      ConfigurationManager.RefreshSection("connectionStrings");
    }

    internal static void CreateWcfApplicationConfigFile(WcfApplicationConfigFileParams param, string targetFilePath)
    {
      Dictionary<string, string> dico = new Dictionary<string, string>();
      dico.Add(_behaviorsConfigSourceParam,  param.BehaviorsConfigSourceAttribute);
      dico.Add(_bindingConfigSourceParam, param.BindingsConfigSourceAttribute);
      dico.Add(_clientConfigSourceParam, param.ClientConfigSourceAttribute);
      dico.Add(_appConfigParam, param.AppConfigContent);
      dico.Add(_serviceTraceSystemDiagnosticParam, param.ServiceTraceSystemDiagnosticContent);
      dico.Add(_serviceTraceServiceModelDiagnosticParam, param.ServiceTraceServiceModelDiagnosticContent);
      CreateConfigFile(targetFilePath, _resApplicationConfig, dico);
    }

    internal static WcfApplicationConfigFileParams BuildWcfApplicationConfigFileParams(string appConfigFilePath, string serviceTraceFilePath)
    {
      var param = new WcfApplicationConfigFileParams()
      {
        BehaviorsConfigSourceAttribute = ConstClass.FileBehaviors,
        BindingsConfigSourceAttribute = ConstClass.FileBindings,
        ClientConfigSourceAttribute = ConstClass.FileClient,
        AppConfigContent = GetContentAppConfig(appConfigFilePath, @"system.diagnostics;system.servicemodel"),
        ServiceTraceSystemDiagnosticContent = string.Empty,
        ServiceTraceServiceModelDiagnosticContent = string.Empty
      };

      // With no trace path both diagnostic tokens are replaced by empty strings, so the template
      // produces no tracing sections.
      if ( !string.IsNullOrEmpty(serviceTraceFilePath) )
      {
        var dicoServiceTrace = new Dictionary<string, string>();
        dicoServiceTrace.Add(_serviceTraceLogFileParam, serviceTraceFilePath);
        var contentServiceTraceSystem = CreateConfigString(_resServiceTraceSystemDiagnosticConfig, dicoServiceTrace);
        param.ServiceTraceSystemDiagnosticContent = contentServiceTraceSystem;

        contentServiceTraceSystem = CreateConfigString(_resServiceTraceServiceModelDiagnosticConfig, null);
        param.ServiceTraceServiceModelDiagnosticContent = contentServiceTraceSystem;
      }

      return param;
    }

    internal static List<string> ReadWcfAssembliesContractsConfig(string contractPathAssembly)
    {
      var listFiles = new List<string>();

      string fileNameAssembliesContractsConfig = FileNameAssembliesContracts;
      if (!File.Exists(fileNameAssembliesContractsConfig))
        return listFiles;

      XmlReaderSettings xmlSettings = new XmlReaderSettings();
      xmlSettings.IgnoreComments = true;
      xmlSettings.IgnoreProcessingInstructions = true;
      xmlSettings.IgnoreWhitespace = true;
      using (XmlReader fileReader = XmlReader.Create(fileNameAssembliesContractsConfig, xmlSettings))
      {
        string pathname = IO.PathUtils.GetCurrentAssemblyPath();
        var element = string.Empty;
        while (fileReader.Read())
        {
          switch (fileReader.NodeType)
          {
            case XmlNodeType.Element:
              element = fileReader.Name;
              break;
            case XmlNodeType.Attribute:
              if (element == ConstClass.ItemAssembliesContracts)
              {
                // Any mismatch in the recorded contract folder (compared case-insensitively) or in
                // this assembly's full name discards the whole list, so callers treat the cache as
                // empty and rescan.
                if ( (fileReader[ConstClass.AttributePath].ToString(System.Globalization.CultureInfo.InvariantCulture).ToUpper(System.Globalization.CultureInfo.InvariantCulture)  != contractPathAssembly.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                     ||
                     (fileReader[_fullNameAttribute] != Assembly.GetExecutingAssembly().FullName))
                {
                   listFiles.Clear();
                   return listFiles; 
                }
              }
              break;
            // File names are stored without a folder and resolved against the current assembly
            // path, so the cache survives moving the installation as long as the contract folder
            // setting is unchanged.
            case XmlNodeType.Text:
              if (element == ConstClass.ItemAssemblyFile)
              {
                var assemblyFilePath = Path.Combine(pathname, fileReader.Value);
                listFiles.Add(assemblyFilePath);
              }
              break;
          }
        }
      }
     
      return listFiles;
    }

    internal static void WriteWcfAssembliesContractsConfig(IEnumerable<Assembly> assembliesContractsList, string contractPathAssembly)
    {
      string fileNameAssembliesContractsConfig =FileNameAssembliesContracts;
      using (XmlTextWriter textWriter = new XmlTextWriter(fileNameAssembliesContractsConfig, System.Text.Encoding.UTF8))
      {
        textWriter.Formatting = Formatting.Indented;
        textWriter.WriteStartDocument();
        textWriter.WriteStartElement(ConstClass.ItemAssembliesContracts);
        textWriter.WriteAttributeString(ConstClass.AttributePath, contractPathAssembly);
        textWriter.WriteAttributeString(_fullNameAttribute, Assembly.GetExecutingAssembly().FullName);
        foreach (var a in assembliesContractsList)
        {
          // CodeBase is a file URI; LocalPath turns it into a normal path so that only the file
          // name is written.
          var name = new Uri(a.CodeBase).LocalPath;
          textWriter.WriteElementString(ConstClass.ItemAssemblyFile, Path.GetFileName(name));
        }
        textWriter.WriteEndElement();
        textWriter.WriteEndDocument();
      }
    }

    static bool NeedGenerateClientConfigFiles(string pathFrameWorkConfigFile, string pathApplicationConfigFile, string pathSetupConfigFile, string pathDestination, string pathServiceTrace, string pathAppConfig)
    {
      if (!File.Exists(Path.Combine(pathDestination, ConstClass.FileClient)) ||
          !File.Exists(Path.Combine(pathDestination, ConstClass.FileBindings)) ||
          !File.Exists(Path.Combine(pathDestination, ConstClass.FileBehaviors)) ||
          !File.Exists(Path.Combine(pathDestination, ConstClass.FileApplicationConfig)))
      {
        return true;
      }
      else return !CompareConfigFiles(pathFrameWorkConfigFile, pathApplicationConfigFile, pathSetupConfigFile, pathDestination, pathServiceTrace, pathAppConfig, true);
    }

    static bool NeedGenerateServerConfigFiles(string pathFrameWorkConfigFile, string pathApplicationConfigFile, string pathSetupConfigFile, string pathDestination)
    {
      if (!File.Exists(Path.Combine(pathDestination, ConstClass.FileService)) ||
          !File.Exists(Path.Combine(pathDestination, ConstClass.FileConsume)) ||
          !File.Exists(Path.Combine(pathDestination, ConstClass.FileBindings)) ||
          !File.Exists(Path.Combine(pathDestination, ConstClass.FileBehaviors)) ||
          !File.Exists(Path.Combine(pathDestination, ConstClass.FileHostConfig)))
      {
        return true;
      }
      else return !CompareConfigFiles(pathFrameWorkConfigFile, pathApplicationConfigFile, pathSetupConfigFile, pathDestination, string.Empty, string.Empty, false);
    }

    /// <summary>
    /// The stored fingerprint file decides whether the configuration is still current: every path
    /// that cannot prove a match returns false, so a missing key file, an unreadable file or any
    /// exception forces a rebuild rather than keeping stale output.
    /// </summary>
    static bool CompareConfigFiles(string pathFrameWorkConfigFile, string pathApplicationConfigFile, string pathSetupConfigFile, string pathDestination, string pathServiceTrace, string pathAppConfig, bool client)
    {
      bool isServiceTrace = false;
      bool isAppConfig = false;
      string keyFile = client ? Path.Combine(pathDestination, ConstClass.FileClientHashKeys) : Path.Combine(pathDestination, ConstClass.FileServiceHashKeys);
      if (!File.Exists(keyFile))
      {
        return false;
      }

      // Compare les données du fichier avec les fichiers en entrée.
      string element = "";
      XmlReader xmlReader = null;
      try
      {
        xmlReader = XmlReader.Create(keyFile);
        while (xmlReader.Read())
        {
          switch (xmlReader.NodeType)
          {
            case XmlNodeType.Element:
              element = xmlReader.Name;
              if (element == _AssemblyElement)
              {
                // The key file also records the full name of this assembly, so deploying a
                // different build of the library invalidates every generated file even when no
                // input changed.
                if (xmlReader[_fullNameAttribute] != Assembly.GetExecutingAssembly().FullName)
                {
                  return false;
                }
              }
              else if (element == _includeElement)
              {
                string pathFile = xmlReader[_pathIncludeAttribute];
                string hashIncludedFile = xmlReader[_hashIncludeAttrubute];
                bool optionnal = true;
                // A missing or unparsable optional attribute counts as a required include, so an
                // absent file then forces regeneration.
                if (!Boolean.TryParse(xmlReader[_optionalIncludeAttribute], out optionnal))
                {
                  optionnal = false;
                }
                bool existFile = File.Exists(pathFile);
                if (!optionnal && !existFile)
                {
                  return false;
                }
                else if (!optionnal || existFile)
                {
                  if (!IO.FilesCompare.HashCompareFile(pathFile, hashIncludedFile))
                  {
                    return false;
                  }
                }
              }
              break;
            case XmlNodeType.Text:
              if (element == _frameworkElement)
              {
                if (!IO.FilesCompare.HashCompareFile(pathFrameWorkConfigFile, xmlReader.Value))
                {
                  return false;
                }
              }
              else if (element == _applicationElement)
              {
                if (!IO.FilesCompare.HashCompareFile(pathApplicationConfigFile, xmlReader.Value))
                {
                  return false;
                }
              }
              else if (element == _setupElement)
              {
                if (!IO.FilesCompare.HashCompareFile(pathSetupConfigFile, xmlReader.Value))
                {
                  return false;
                }
              }
              else if (element == _serviceTraceElement)
              {
                isServiceTrace = true;
                // The trace path is compared as text, not hashed, because only the location of the
                // trace log matters to the generated diagnostics section.
                if (pathServiceTrace != xmlReader.Value)
                {
                  return false;
                }
              }
              else if (element == _appConfigElement)
              {
                isAppConfig = true;
                // A recorded application config with no path given now means the inputs differ, so
                // the files are rebuilt.
                if (string.IsNullOrEmpty(pathAppConfig) || (!IO.FilesCompare.HashCompareFile(pathAppConfig, xmlReader.Value)))
                {
                  return false;
                }
              }
              break;
          }
        }
        // These checks catch the reverse case: a trace path or application config is given now but
        // the key file has no element for it, which happens when the previous build ran without
        // them.
        if ((!isServiceTrace) && (!string.IsNullOrEmpty(pathServiceTrace)))
        {
          return false;
        }
        if ((!isAppConfig) && (!string.IsNullOrEmpty(pathAppConfig)))
        {
          return false;
        }
        return true;
      }
      catch
      {
        return false;
      }
      finally
      {
        if (xmlReader != null)
          xmlReader.Close();
      }
    }

    static void CreateConfigFile(string pathnameConfigFile, string ressourceName, Dictionary<string, string> parameters)
    {
      string config = CreateConfigString(ressourceName, parameters);
      // Ecrit config dans le nouveau fichier.
      using (StreamWriter writer = new StreamWriter(pathnameConfigFile))
      {
        writer.Write(config);
      }
    }

    static void CreateWcfHostConfigFile(string pathDestination)
    {
      // Créer le fichier host.config
      Dictionary<string, string> hostDictonnary = new Dictionary<string, string>();
      hostDictonnary.Add(_behaviorsConfigSourceParam, ConstClass.FileBehaviors);
      hostDictonnary.Add(_bindingConfigSourceParam, ConstClass.FileBindings);
      hostDictonnary.Add(_servicesConfigSourceParam, ConstClass.FileService);
      hostDictonnary.Add(_consumeConfigSourceParam, ConstClass.FileConsume);
      var pathnameFile = Path.Combine(pathDestination, ConstClass.FileHostConfig);
      CreateConfigFile(pathnameFile, _resHostConfig, hostDictonnary);
    }

    /// <summary>
    /// Tokens are replaced in dictionary order with plain string replacement, so a token that is a
    /// prefix of another (for example a shorter name matching the start of a longer one) would
    /// corrupt the longer token if replaced first.
    /// </summary>
    static string CreateConfigString(string ressourceName, Dictionary<string, string> parameters)
    {
      string configString = string.Empty;
      // Lit le template.
      using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(ressourceName)))
      {
        configString = sr.ReadToEnd();
      }

      // Remplace les tokens
      if (parameters != null)
      {
        foreach (var d in parameters)
        {
          configString = configString.Replace(d.Key, d.Value);
        }
      }
      return configString;
    }

    static string GetContentAppConfig(string configFile, string excludeSectionGroup)
    {
      string ret = string.Empty;
      try
      {
        // Without an explicit file the entry assembly's own ".config" is used, falling back to the
        // calling assembly when there is no entry assembly, as under some hosts.
        if (string.IsNullOrEmpty(configFile))
        {
          var ass = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
          var fileName = new Uri(ass.CodeBase).LocalPath;
          configFile = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.config", fileName);
        }

        if (File.Exists(configFile))
        {
          XmlDocument xml = new XmlDocument();
          xml.Load(configFile);
          XmlNode root = xml.SelectSingleNode("configuration");
          if ( root != null)
          {
            foreach (XmlNode node in root.ChildNodes)
            {
              // The exclusion is a substring test on the joined list, so any section whose name is
              // contained in it is also skipped.
              if ( ! excludeSectionGroup.ToLowerInvariant().Contains(node.Name.ToLowerInvariant()))
              {
                ret += node.OuterXml;
              }
            }  
          }
        }
      }
      catch (Exception)
      {
        ret = string.Empty;
      }

      return ret;
    }
    #endregion

    #region Surcharge de CustomConfigurationDeployment
    internal override void CreateServerConfigurationFiles(TypeHost typeHost, string pathFrameWorkConfigFile, string pathSetupConfigFile, ConfigurationReader configurationReader)
    {
      // Calcul du repertoire de destination.
      string pathDestination = WcfServiceParamsDirectory;

      if (NeedGenerateServerConfigFiles(pathFrameWorkConfigFile, ConfigurationDeployment.PathApplicationConfigFile, pathSetupConfigFile, pathDestination))
      {
        // On créé le répertoire de destination si besoin.
        if (!string.IsNullOrEmpty(pathDestination) && !Directory.Exists(pathDestination))
          Directory.CreateDirectory(pathDestination);

        // Créer le fichier host.config
        CreateWcfHostConfigFile(pathDestination);

        // Création des fichiers de configuration.
        var configuratorGenerator = new WcfConfigurationGenerator(configurationReader);
        configuratorGenerator.GenerateBindingsBehaviorsConfigFile(pathDestination);
        configuratorGenerator.GenerateServiceConfigFile(pathDestination, typeHost);

        // Ecrit le fichier des clefs de sécurité.
        WriteServiceHashKeysFile(pathFrameWorkConfigFile, ConfigurationDeployment.PathApplicationConfigFile, pathSetupConfigFile, pathDestination, configurationReader.PathIncludeFiles);
        // The contract list is removed after a rebuild so that the next read finds no cache and
        // rescans the contracts against the new configuration.
        File.Delete(Path.Combine(pathDestination, ConstClass.FileServiceAssembliesContracts));
      }
    }

    /// <summary>
    /// Write key file to check if configs was already generated.
    /// </summary>
    /// <param name="pathFrameWorkConfigFile"></param>
    /// <param name="pathApplicationConfigFile"></param>
    /// <param name="pathSetupConfigFile"></param>
    /// <param name="pathDestination"></param>
    static void WriteServiceHashKeysFile(string pathFrameWorkConfigFile, string pathApplicationConfigFile, string pathSetupConfigFile, string pathDestination, List<IncludeRef> pathIncludesFiles)
    {
      Dictionary<string, string> hostDictonnary = new Dictionary<string, string>();
      hostDictonnary.Add(_serviceModelAssemblyFullNameParam, Assembly.GetExecutingAssembly().FullName);
      hostDictonnary.Add(_hashcodeFrameworkParam, IO.FilesCompare.GenerateHashKey(pathFrameWorkConfigFile));
      hostDictonnary.Add(_hashcodeApplicationParam, IO.FilesCompare.GenerateHashKey(pathApplicationConfigFile));
      hostDictonnary.Add(_hashcodeSetupParam, IO.FilesCompare.GenerateHashKey(pathSetupConfigFile));
      AppendIncludeSection(pathIncludesFiles, hostDictonnary);
      var pathnameFile = Path.Combine(pathDestination, ConstClass.FileServiceHashKeys);
      CreateConfigFile(pathnameFile, _resServiceKeysConfig, hostDictonnary);
    }

    static void AppendIncludeSection(List<IncludeRef> pathIncludesFiles, Dictionary<string, string> parameters)
    {
      StringBuilder sb = new StringBuilder(string.Empty);

      // Each include is written as an element carrying its path, hash and optional flag; an
      // optional file that does not exist gets an empty hash, which the comparison later ignores
      // while the file stays absent.
      if ((pathIncludesFiles != null) && (pathIncludesFiles.Count > 0))
      {
        string hashIncludeFile;
        for (int i = 1; i <= pathIncludesFiles.Count; i++)
        {
          if (!File.Exists(pathIncludesFiles[i - 1].FilePath) && pathIncludesFiles[i - 1].Optional)
          {
            hashIncludeFile = string.Empty;
          }
          else
          {
            hashIncludeFile = IO.FilesCompare.GenerateHashKey(pathIncludesFiles[i - 1].FilePath);
          }
          sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                            "<{0} {1}=\"{2}\" {3}=\"{4}\" {5}=\"{6}\" />", _includeElement, _pathIncludeAttribute,
                            pathIncludesFiles[i - 1].FilePath, _hashIncludeAttrubute, hashIncludeFile, _optionalIncludeAttribute, pathIncludesFiles[i - 1].Optional);
        }
      }

      parameters.Add(_includeParam, sb.ToString());
    }

    internal override void CreateClientConfigurationFiles(string pathDestination, string pathServiceTrace, string appConfigFilePath, string pathFrameWorkConfigFile, string pathSetupConfigFile, ConfigurationReader configurationReader)
    { 
      // Calcul du repertoire de destination.
      var configPath = string.IsNullOrEmpty(pathDestination) ? WcfClientParamsDirectory : pathDestination;

      // Construction des fichiers.
      if (NeedGenerateClientConfigFiles(pathFrameWorkConfigFile, ConfigurationDeployment.PathApplicationConfigFile, pathSetupConfigFile, configPath, pathServiceTrace, appConfigFilePath))
      {
        // On créé le répertoire de destination si besoin.
        if (!string.IsNullOrEmpty(configPath) && !Directory.Exists(configPath))
          Directory.CreateDirectory(configPath);

        // Création du fichier de configuration Application.
        CreateWcfApplicationConfigFile(Path.Combine(configPath, ConstClass.FileApplicationConfig), pathServiceTrace, appConfigFilePath);

        var configuratorGenerator = new WcfConfigurationGenerator(configurationReader);
        configuratorGenerator.GenerateBindingsBehaviorsConfigFile(configPath);
        // In split mode the per-service files are generated before the combined client file, and
        // both paths end with the combined client file being written.
        if (SplitClientConfigFile == true)
        {
          configuratorGenerator.GenerateClientConfigFiles(configPath, pathServiceTrace, appConfigFilePath);
          configuratorGenerator.GenerateClientConfigFile(configPath);
        }
        else
        {
          configuratorGenerator.GenerateClientConfigFile(configPath);
        }

        // Ecrit le fichier des clefs de sécurité.
        WriteClientHashKeysFile(pathFrameWorkConfigFile, ConfigurationDeployment.PathApplicationConfigFile, pathSetupConfigFile, configPath, pathServiceTrace, appConfigFilePath, configurationReader.PathIncludeFiles);
        // Same as on the server: a rebuild drops the stored contract list so it is reconstructed.
        File.Delete(Path.Combine(configPath, ConstClass.FileClientAssembliesContracts));
      }
    }

    static void WriteClientHashKeysFile(string pathFrameWorkConfigFile, string pathApplicationConfigFile, string pathSetupConfigFile, string pathDestination, string pathServiceTrace, string configFile, List<IncludeRef> pathIncludesFiles)
    {
      Dictionary<string, string> hostDictonnary = new Dictionary<string, string>();
      hostDictonnary.Add(_serviceModelAssemblyFullNameParam, Assembly.GetExecutingAssembly().FullName);
      hostDictonnary.Add(_hashcodeFrameworkParam, IO.FilesCompare.GenerateHashKey(pathFrameWorkConfigFile));
      hostDictonnary.Add(_hashcodeApplicationParam, IO.FilesCompare.GenerateHashKey(pathApplicationConfigFile));
      hostDictonnary.Add(_hashcodeSetupParam, IO.FilesCompare.GenerateHashKey(pathSetupConfigFile));
      hostDictonnary.Add(_pathnameServiceTraceParam, pathServiceTrace);
      hostDictonnary.Add(_hashcodeAppConfig,
       (!string.IsNullOrEmpty(configFile) && File.Exists(configFile)) ? IO.FilesCompare.GenerateHashKey(configFile) : string.Empty);
      AppendIncludeSection(pathIncludesFiles, hostDictonnary);
      var pathnameFile = Path.Combine(pathDestination, ConstClass.FileClientHashKeys);
      CreateConfigFile(pathnameFile, _resClientKeysConfig, hostDictonnary);
    }

    internal override ContractBase CreateContract(string contractName, string implementationTypeName)
    {
      return new WcfContract(contractName, implementationTypeName);
    }
    #endregion
  }
}
