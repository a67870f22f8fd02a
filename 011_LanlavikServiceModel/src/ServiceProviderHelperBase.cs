using System;

namespace Lanlavik.ServiceModel
{
    /// <summary>
    /// Helper de base pour récupérer des services concrets.
    /// </summary>
    public abstract class ServiceProviderHelperBase
    {
        /// <summary>
        ///     Sous-classe d'[ServiceProvider] chargée de créer les services à la demande
        /// </summary>
        /// <value>Soit un Service Provider de test, soit le Service Provider par défaut de l'OTF (via [ServiceProvider]).</value>
        internal static IServiceProvider ServiceProvider
        {
            get
            {
                // Resolved on every read rather than cached, so whatever
                // ServiceModel.ServiceProvider.Instance currently holds is what callers get.
                return ServiceModel.ServiceProvider.Instance;
            }
        }

        /// <summary>
        ///     Instance de test de <see cref="IServiceProvider" />
        /// </summary>
        internal static IServiceProvider TestServiceProvider { get; set; }
    }
}
