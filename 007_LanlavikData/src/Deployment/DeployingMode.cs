using System.Diagnostics.CodeAnalysis;

namespace Lanlavik.Data.Deployment
{
	/// <summary>
	/// Indique le mode de déploiement en cours.
	/// </summary>
	// ---------------------------------
	// ! ATTENTION ! Pas d'EnumValueDescriptionAttribute : constante interne.
	// ---------------------------------
	public enum DeployingMode
	{
		/// <summary>
		/// Déploiement de la base (La valeur 0 n'a pas changée pour être compatible avec les anciens objet packSetup).
		/// </summary>
		Monoposte = 0,
		/// <summary>
		/// Déploiement du client lourd.
		/// </summary>
		Reseau = 1,
		/// <summary>
		/// Déploiement d'un FAH.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "FAH")]
		FAH = 2,
	}
}
