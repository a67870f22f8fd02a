using System;
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.Deployment
{
	/// <summary>
	/// L'état de la mise à jour du composant audit d'un controllable.
	/// </summary>
	[DataContract]
	[EnumDescription("Deployment.ControllableUpdateState")]
	public enum ControllableUpdateState
	{
		/// <summary>
		/// En cours de téléchargement.
		/// </summary>
		[EnumValueDescription("Downloading", ResourcesSource.IWResources)]
		[EnumMember(Value = "Downloading")]
		Downloading = 0,
		/// <summary>
		/// Téléchargement en erreur.
		/// </summary>
		[EnumValueDescription("DownloadInError", ResourcesSource.IWResources)]
		[EnumMember(Value = "DownloadInError")]
		DownloadInError,
		/// <summary>
		/// Installé(Fait).
		/// </summary>
		[EnumValueDescription("Installed", ResourcesSource.IWResources)]
		[EnumMember(Value = "Installed")]
		Installed = 2,
		/// <summary>
		/// Échec de l'installation.
		/// </summary>
		[EnumValueDescription("InstallInError", ResourcesSource.IWResources)]
		[EnumMember(Value = "InstallInError")]
		InstallInError = 3,
		/// <summary>
		/// Dépréciation : lorsque l'état du dernier patch n'est pas 'successfull'.
		/// </summary>
		[EnumValueDescription("Obsolete", ResourcesSource.IWResources)]
		[EnumMember(Value = "Obsolete")]
		Obsolete = 4,
		/// <summary>
		/// Prêt à installer.
		/// </summary>
		[EnumValueDescription("ReadyToInstall", ResourcesSource.IWResources)]
		[EnumMember(Value = "ReadyToInstall")]
		ReadyToInstall = 5,
		/// <summary>
		/// Incompatible.
		/// </summary>
		[EnumValueDescription("Incompatible", ResourcesSource.IWResources)]
		[EnumMember(Value = "Incompatible")]
		Incompatible = 6,
		[EnumValueDescription("Unknown", ResourcesSource.IWResources)]
		[EnumMember(Value = "Unknown")]
		Unknown = 7,
		[EnumValueDescription("DownloadFailed", ResourcesSource.IWResources)]
		[EnumMember(Value = "DownloadFailed")]
		DownloadFailed = 8,
		[EnumValueDescription("Installing", ResourcesSource.IWResources)]
		[EnumMember(Value = "Installing")]
		Installing = 9,
		[EnumValueDescription("InstallationFailed", ResourcesSource.IWResources)]
		[EnumMember(Value = "InstallationFailed")]
		InstallationFailed = 10
	}
}
