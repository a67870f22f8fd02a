using System;
using Lanlavik.Data;

namespace Lanlavik.Progiciel.Data.Licence
{
    /// <summary>
    /// application info provider interface
    /// </summary>
    public interface IApplicationInfoProviderBase
    {
        /// <summary>
        /// Gets the application info.
        /// </summary>
        ApplicationDescription ApplicationInfo { get; }

		/// <summary>
		/// Retourne le radical de l'application utilise lors de la protection de l'application
		/// </summary>
		/// <returns>le radical de l'application utilise lors de la protection de l'application.</returns>
	    RadicalApplication GetRadicalApplication();

		/// <summary>
		/// Numéro de version minimum autorisé de l'application.
		/// </summary>
		/// <returns>La version minimum autorisé.</returns>
		/// <remarks>
		/// Cette information sert à autoriser / interdire l'activation suivant la version, 
		/// elle est couplée à la date d'activation minimum de la licence.
		/// </remarks>
		Version GetActivationMinVersion();

		/// <summary>
		/// Date de fin d'utilisation de l'application sans licence.
		/// </summary>
		/// <returns>
		/// Date de fin d'utilisation de l'application.
		/// Cette information est voulu par le service licence pour des versions applicatives de test.
		/// </returns>
		DateTime GetExpiryDate();

		/// <summary>
		/// Numéro de version de l'application.
		/// </summary>
		/// <returns>Le numéro de version de l'application</returns>
		Version GetApplicationVersion();

        /// <summary>
        /// Fonction est appelée quand il y a indisponibilité de la licence car elle est verrouillée.
        /// </summary>
        /// <param name="lockedLicence">
        /// La licence secondaire qui est actuellement verrouillée.
        /// </param>
        void NotifyLockedSecondaryLicence(InstalledLicence lockedLicence);

        /// <summary>
        /// Check internet connection can return false in some problem.
        /// </summary>
        bool CheckInternetConnection();
    }
}
