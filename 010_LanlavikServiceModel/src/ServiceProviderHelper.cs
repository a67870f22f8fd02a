namespace Lanlavik.ServiceModel
{
    using Lanlavik.ServiceModel.Configuration;

    /// <summary>
    /// Classe d'helper.
    /// </summary>
    public static class ServiceProviderHelper
    {
        /// <summary>
        /// Méthode permettant de créer un nouveau Service Provider.
        /// </summary>
        /// <returns>Le nouveau service provider.</returns>
        public static ServiceProvider CreateNewServiceProvider()
        {
            // The default configuration is loaded before returning, so the provider is ready to
            // use.
            ServiceProvider serviceProvider = new ServiceProvider(new ClientContextBase());
            serviceProvider.LoadDefaultConfig();
            return serviceProvider;
        }

        /// <summary>
        /// Méthode permettant de créer un nouveau Service Provider.
        /// </summary>
        /// <param name="currentClientConfiguration">Nom de la configuration utilisée.</param>
        /// <param name="currentConfigurationType">Type de configuration.</param>
        /// <returns>Le nouveau service provider.</returns>
        public static ServiceProvider CreateNewServiceProvider(string currentClientConfiguration, ConfigurationType currentConfigurationType)
        {
            // Uses the named configuration and type instead of the defaults, then loads it the
            // same way.
            ServiceProvider serviceProvider = new ServiceProvider(currentClientConfiguration, currentConfigurationType, new ClientContextBase());
            serviceProvider.LoadDefaultConfig();
            return serviceProvider;
        }
    }
}
