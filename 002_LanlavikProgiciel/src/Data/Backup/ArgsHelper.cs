#region Initialisations
using System;
using System.Globalization;

using Lanlavik.Data.Backup;
using Lanlavik.Data.Package;
using Lanlavik.Data.Process;
using Lanlavik.Progiciel.Data.Authentication;
using Lanlavik.Progiciel.Data.Domain;

#endregion

namespace Lanlavik.Progiciel.Data.Backup
{
	/// <summary>
	/// Cette classe va permettre de générer des arguments généraux à tout les types de sauvegardes.
	/// </summary>
	public static class ArgsHelper
	{
		#region champs internes

		/// <summary>
		/// Représente la clé du fournisseur de rendu utilisé pour l'écriture du fichier package.
		/// Cette valeur représente la valeur de la clé de la chaina de caractères dans le registre.
		/// </summary>
		internal const string IdRootProvider = "E423AF7C-FC2D-11d2-B126-00805FC73204";

		#endregion
		#region accedeurs statiques

		/// <summary>
		/// Représente la clé du fournisseur de rendu utilisé pour l'écriture du fichier package.
		/// Cette valeur représente la valeur de la clé de la chaina de caractères dans le registre.
		/// </summary>
		private const string IdDomainProvider = "A732D109-6216-4002-8123-10C1CA6703B9";
		#region Informations commerciales
		/// <summary>
		/// BusinessInfo du Domain.
		/// </summary>
		public const string IdBusinessDomain = "3C9707B2-73F2-4E05-9990-CD8FCB526112";
		#endregion
		#endregion

		#region méthodes statiques d'interprétation

		/// <summary>
		/// Cette méthode va permettre de générer un arguments de sauvegarde de base pour sauvegarde de serveur SQL
		/// </summary>
		/// <param name="args">Les arguments de sauvegardes.</param>
		public static void CreateDefaultDescription(GenerateArgs args)
		{
			// A null args is rejected before anything else, so no description is ever created
			// detached from a GenerateArgs.
			if (args == null)
			{
				throw new ArgumentNullException("args", "The creation of a domain's description cann't be if wasn't given.");
			}
			// An existing BackupDescription is reused so values already set on it survive; any
			// other root description type is replaced by a fresh BackupDescription.
			BackupDescription backupDescription = args.ContainerRootDescription as BackupDescription;
			if (backupDescription == null)
			{
				backupDescription = new BackupDescription();
			}

			args.ContainerRootDescription = backupDescription;
			// The root provider id is reassigned on every call, even when the description already
			// existed.
			args.ContainerRootDescription.IdProvider = new Guid(ArgsHelper.IdRootProvider);	// Ecriture xmlSettings
		}

		/// <summary>
		/// Cette méthode va permettre de mettre à jour les arguments de sauvegardes.
		/// </summary>
		/// <param name="args">Les arguments de sauvegardes.</param>
		public static void UpdateDescriptionForDomainBackup(GenerateArgs args)
		{
			UpdateDescriptionForDomainBackup(args, null);
		}
		/// <summary>
		/// Cette méthode va permettre de mettre à jour les arguments de sauvegardes.
		/// </summary>
		/// <param name="args">Les arguments de sauvegardes.</param>
		/// <param name="domainFilter">Le filtre de domaine</param>
		public static void UpdateDescriptionForDomainBackup(GenerateArgs args, DomainFilter domainFilter)
		{
			if (args == null)
			{
				throw new ArgumentNullException("args", "The creation of a domain's description cann't be if wasn't given.");
			}
			// The root description must already exist, which CreateDefaultDescription provides;
			// this overload never creates one.
			if (args.ContainerRootDescription == null)
			{
				throw new ArgumentException("The creation of a domain's description cann't be if the root description wasn't given.", "args");
			}
			// A root description of another type raises PackageException rather than
			// ArgumentException, because args itself is well formed.
			BackupDescription backupDescription = args.ContainerRootDescription as BackupDescription;
			if (backupDescription == null)
			{
				throw new PackageException("The root description would be BackupDescription's type.");
			}

			// With no filter, the application, version, client, domain and label already on the
			// description are kept as they are.
			if (domainFilter != null)
			{
				backupDescription.RadicalApplication = domainFilter.RadicalApplication;
				backupDescription.VersionApplication = domainFilter.VersionApplication;
				backupDescription.ClientIdentity = domainFilter.ClientIdentity;
				backupDescription.IdDomain = domainFilter.IdDomain;
				backupDescription.BaseLabel = domainFilter.DatasetLabel;
			}
			// Cas spéciale de finalisation de sauvegaarde de domaine... Il faut assigner le type de
			// package et ajouter l'information commerciale domaine
			backupDescription.ContentType = BackupContentType.Domain;
			// The domain container is added only once: a second call finds the existing provider
			// id and skips it, so repeated finalisation does not duplicate the node.
			bool nodeExists = false;
			foreach (ContainerDescription containerDescription in backupDescription.ContainerDescriptions)
			{
				// The Guid is formatted as lowercase "D" text, so the comparison ignores case to
				// match the uppercase constant.
				if (containerDescription.IdProvider.ToString().Equals(ArgsHelper.IdDomainProvider, StringComparison.InvariantCultureIgnoreCase))
				{
					nodeExists = true;
					break;
				}
			}
			// The domain node is added only for a positive domain id; 0 and the Int32.MinValue
			// returned for a missing or unparsable id both skip it.
			if (!nodeExists && backupDescription.IdDomain > 0)
			{
				// The constructor receives the root description as its parent; the new container
				// is not kept in a local after this block.
				ContainerDescription containerDescription2 = new ContainerDescription(new Guid(ArgsHelper.IdDomainProvider), backupDescription);
				BusinessInfo businessInfoCollection = new BusinessInfo(new Guid(ArgsHelper.IdBusinessDomain), "Domaine");
				// The invariant culture keeps the id free of group separators, so 1234 is written
				// as "1234" on any machine.
				businessInfoCollection.Value = backupDescription.IdDomain.ToString(CultureInfo.InvariantCulture);
				containerDescription2.AddBusinessInfo(businessInfoCollection);
			}
		}

		/// <summary>
		/// Cette méthode va permettre de mettre à jour les arguments de sauvegardes.
		/// </summary>
		/// <param name="args">Les arguments de sauvegardes.</param>
		/// <param name="triggerType">Le type de déclanchement de la sauvegarde.</param>
		public static void UpdateDescriptionForDomainBackup(GenerateArgs args, BackupTriggerType triggerType)
		{
			UpdateDescriptionForDomainBackup(args, null, triggerType);
		}
		/// <summary>
		/// Cette méthode va permettre de mettre à jour les arguments de sauvegardes.
		/// </summary>
		/// <param name="args">Les arguments de sauvegardes.</param>
		/// <param name="domainFilter">Le filtre de domaine</param>
		/// <param name="triggerType">Le type de déclanchement de la sauvegarde.</param>
		public static void UpdateDescriptionForDomainBackup(GenerateArgs args, DomainFilter domainFilter, BackupTriggerType triggerType)
		{
			// The domain update runs first so its null and type checks apply; by the time the cast
			// below runs it is known to succeed.
			UpdateDescriptionForDomainBackup(args, domainFilter);

			BackupDescription backupDescription = args.ContainerRootDescription as BackupDescription;
			backupDescription.TriggerType = triggerType;
		}

		#endregion
	}
}
