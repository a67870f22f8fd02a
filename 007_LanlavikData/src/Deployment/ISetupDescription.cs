using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Lanlavik.Platform;

namespace Lanlavik.Data.Deployment
{
	/// <summary>
	/// Description des setup par une interface.
	/// </summary>
	public interface ISetupDescription
	{
		/// <summary>
		/// Nom de l'application
		/// </summary>
		string ApplicationName{ get; set; }
		/// <summary>
		/// Informations utilisable en bas de page, généralement un lien.
		/// </summary>
		string Information{ get; set; }
        /// <summary>
        /// Fait un package de mise à jour complet.
        /// </summary>
        bool FullSetup { get; set; }
		/// <summary>
		/// Plateformes utilisables par le setup.
		/// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        ICollection<string> OSVersions { get; set; }
		/// <summary>
		/// Type de données à livrer.
		/// </summary>
		SetupPackageType PackageDataType { get; set; }
		/// <summary>
		/// Plateforme à livrer.
		/// </summary>
		OSPlatformEnum Platform { get; set; }
		/// <summary>
		/// Titre du setup.
		/// </summary>
		string Title { get; set; }
		/// <summary>
		/// Type de mise à jour livrée grâce au setup.
		/// </summary>
		SetupUpdateLevel UpdateType { get; set; }
		/// <summary>
		/// Date la plus ancienne de la validité du setup.
		/// </summary>
		DateTime ValidityMinDate { get; set; }
		/// <summary>
		/// Date la plus récente de la validité du setup.
		/// </summary>
		DateTime ValidityMaxDate { get; set; }
		/// <summary>
		/// Version de la mise à jour associée
		/// </summary>
		string Version{ get; set; }
		/// <summary>
		/// Version de logipaie minimale pour appliquer la mise à jour.
		/// </summary>
		string VersionMin{ get; set; }
		/// <summary>
		/// Version de logipaie maximale pour appliquer la mise à jour.
		/// </summary>
		string VersionMax{ get; set; }
	}
}
