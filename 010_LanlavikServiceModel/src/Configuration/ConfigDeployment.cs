using System.ComponentModel;
namespace Lanlavik.ServiceModel.Configuration
{
    /// <remarks>
    /// Date de création : 21/02/2013
    /// Date de modification : 07/05/2013
    /// </remarks>
    public static class ConfigDeployment
    {
        #region Methods

        #region e11.1 methods 

        /// <summary>
        /// Duplique le fichier de configuration de service d'une application serveur en 2 exemplaires basés sur
        /// le fichier du sous-répertoire "Services" : un pour le host un autre pour le service; il s'agit de l'équivalent du generator.
        /// </summary>
        /// <param name="configFilePrefix"></param>
        public static void DeployClientConfiguration(string configFilePrefix)
        {
            // Every overload forwards to the ConfigurationDeployment singleton, so how omitted
            // paths are resolved is decided there, not here.
            ConfigurationDeployment.Instance.DeployClientConfiguration(configFilePrefix);
        }

        /// <summary>
        /// The overloads differ only in how many paths the caller supplies; each maps one to one
        /// onto an overload of the singleton.
        /// </summary>
        public static void DeployClientConfiguration(string configFilePrefix, string pathSourceConfigFiles)
        {
            ConfigurationDeployment.Instance.DeployClientConfiguration(configFilePrefix, pathSourceConfigFiles);
        }

        public static void DeployClientConfiguration(string configFilePrefix, string pathSourceConfigFiles, string pathDestination)
        {
            ConfigurationDeployment.Instance.DeployClientConfiguration(configFilePrefix, pathSourceConfigFiles, pathDestination);
        }

        public static void DeployClientConfiguration(string configFilePrefix, string pathSourceConfigFiles, string pathDestination, string pathServiceTrace)
        {
            // Unlike its siblings, this overload goes through the five-argument overload below and
            // passes an empty app config path.
            DeployClientConfiguration(configFilePrefix, pathSourceConfigFiles, pathDestination, pathServiceTrace, string.Empty);
        }

        /// <summary>
        /// Variant keyed on the service trace path instead of source and destination paths.
        /// </summary>
        public static void DeployClientConfigurationWithServiceTrace(string configFilePrefix, string pathServiceTrace)
        {
            ConfigurationDeployment.Instance.DeployClientConfigurationWithServiceTrace(configFilePrefix, pathServiceTrace);
        }

        public static void DeployClientConfigurationWithServiceTrace(string configFilePrefix, string pathServiceTrace, string configFile)
        {
            ConfigurationDeployment.Instance.DeployClientConfigurationWithServiceTrace(configFilePrefix, pathServiceTrace, configFile);
        }

        public static void DeployClientConfiguration(string configFilePrefix, string pathSourceConfigFiles, string pathDestination, string pathServiceTrace, string appConfigFilePath)
        {
            ConfigurationDeployment.Instance.DeployClientConfiguration(configFilePrefix, pathSourceConfigFiles, pathDestination, pathServiceTrace, appConfigFilePath);
        }
        /// <summary>
        /// Deploy the services configuration file of IIS server services (it replaces the task previously done by the generator).
        /// </summary>
        /// <param name="configFilePrefix"></param>
        /// <param name="pathSourceConfigFiles"></param>
        /// <param name="typeHost"></param>
        internal static void DeployServeurConfiguration(string configFilePrefix, string pathSourceConfigFiles, TypeHost typeHost)
        {
            // Internal, so only callable inside this assembly. It maps onto
            // DeployServerConfiguration with a source path, despite its own spelling.
            ConfigurationDeployment.Instance.DeployServerConfiguration(configFilePrefix, pathSourceConfigFiles, typeHost);
        }

        #endregion
        /// <summary>
        /// Deploy the services configuration file of Windows services (it replaces the task previously done by the generator).
        /// </summary>
        /// <param name="configFilePrefix"></param>
        /// <param name="typeHost"></param>
        internal static void DeployServerConfiguration(string configFilePrefix, TypeHost typeHost)
        {
            // Overload without a source path; the singleton picks where the files are read from.
            ConfigurationDeployment.Instance.DeployServerConfiguration(configFilePrefix, typeHost);
        }
        #endregion

        /// <summary>
        /// Gets or sets the application informations.
        /// </summary>
        /// <value>
        /// The application informations.
        /// </value>
        public static Lanlavik.Data.ApplicationDescription ApplicationInformations
        {
            // The value lives in a static member of ConfigurationDeployment rather than on the
            // singleton instance, so setting it here changes it for every caller in the process.
            get { return ConfigurationDeployment.ApplicationInformations; } //NOSONAR
            [Browsable(false)]
            set { ConfigurationDeployment.ApplicationInformations = value; } //NOSONAR
        }

        #region Methods
        /// <summary>
        /// Determines whether [is configuration files exists] [the specified configuration file prefix].
        /// </summary>
        /// <param name="configFilePrefix">The configuration file prefix.</param>
        /// <returns>
        ///   <c>true</c> if [is configuration files exists] [the specified configuration file prefix]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsConfigurationFilesExists(string configFilePrefix)
        {
            // Static call as well: checking for files needs no singleton instance.
            return ConfigurationDeployment.ConfigurationFilesExist(configFilePrefix);
        }

        /// <summary>
        /// Gets the configured client configurations.
        /// </summary>
        /// <param name="configFilePrefix">The configuration file prefix.</param>
        /// <returns>
        /// </returns>
        public static InstalledClientConfigurationsCollection GetInstalledClientConfigurations(string configFilePrefix)
        {
            // Also static, and like the existence check it is keyed only by the file prefix.
            return ConfigurationDeployment.GetInstalledClientConfigurations(configFilePrefix);
        }
        #endregion // Methods
    }
}
