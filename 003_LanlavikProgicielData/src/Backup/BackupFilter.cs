/*
 * Extends the package filter with backup-specific checks. A package that passes the base filter is
 * compared with the DomainFilter settings and the excluded domain ids, and each mismatch adds a
 * warning to the returned BusinessResult without stopping the remaining checks. A separate restore
 * predicate, settable only inside the assembly, lets OnRestoreBackupSelected veto restoring a
 * chosen backup on a given SQL Server instance. DomainFilter starts null, so it has to be assigned
 * before PassFilter runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Package;
using Lanlavik.Data.SqlClient;
using Lanlavik.Diagnostics;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.Data.SqlClient;
using Lanlavik.Progiciel.Startup;

namespace Lanlavik.Progiciel.Data.Backup
{
	/// <summary>
	/// Classe pour filtrer les packages sur le nom physique ou logique stockes.
	/// </summary>
	[DataContract]
	[KnownType(typeof(PackageFilter))]
    [KnownType(typeof(DomainFilter))]
	[KnownType(typeof(ContainerRootDescription))]
	[KnownType(typeof(BackupDescription))]
	public class BackupFilter : PackageFilter
	{
        /// <summary>
        /// Filtre contenant les différents paramètre applicatifs liés à la base de donnée de l'entité.
        /// </summary>
        [DataMember]
        public DomainFilter DomainFilter { get; set; }

		/// <summary>
		/// Permet d'exclure un ou plusieurs domaines des packages filtres.
		/// </summary>
		[DataMember]
		public Collection<int> ExcludeDomains { get; private set; }

		/// <summary>
		/// Assignable only within this assembly; when it is null, OnRestoreBackupSelected answers
		/// true.
		/// </summary>
		public Func<RestoreBackupPredicateArgs, bool> RestoreBackupPredicate { get; internal set; }

		/// <summary>
		/// Indique si la sauvegarde sélectionnée peut être restaurée.
		/// </summary>
		/// <param name="containerRootDescription">Package sélectionné.</param>
		/// <param name="sqlServerInstance">Instance SQL Server de restauration.</param>
		/// <returns>Resultat du prédicat de restauration, vrai par défaut.</returns>
		public bool OnRestoreBackupSelected(ContainerRootDescription containerRootDescription, SqlServerInstance sqlServerInstance)
		{
			// Packages that are not BackupDescription instances bypass the predicate and are
			// allowed.
			var backupDescription = containerRootDescription as BackupDescription;
			if (backupDescription != null && this.RestoreBackupPredicate != null)
			{
				var args = new RestoreBackupPredicateArgs(backupDescription, sqlServerInstance);
				return this.RestoreBackupPredicate(args);
			}
			return true;
		}

		/// <summary>
		/// Permet le filtrage sur les packages transmis.
		/// </summary>
		/// <param name="containerRootDescription">Package a tester.</param>
		/// <returns>Resultat de validation du filtre.</returns>
		public override BusinessResult PassFilter(ContainerRootDescription containerRootDescription)
		{
			var backupDescription = containerRootDescription as BackupDescription;
			BusinessResult br = new BusinessResult();
			// The base filter runs first and a failure returns at once, so the domain checks only
			// ever add warnings to an already successful result.
			br.Merge(base.PassFilter(backupDescription));

			// Si le containerRootDescription n'a pas passé le filtre de base, le résultat est retourné.
			if (!br.IsSuccess)
			{
				return br;
			}

			// Each flag below turns a check on only when the matching DomainFilter setting is
			// given; the radical application check is on unconditionally.
			bool sameRadicalApplication = true;
			bool sameClient = !string.IsNullOrEmpty(this.DomainFilter.ClientIdentity);
			bool sameDomain = this.DomainFilter.IdDomain > 0;

			bool versionToUse = this.DomainFilter.VersionApplication != null;
			bool sameDataSetLabel = this.DomainFilter.DatasetLabel != null;
			bool lowerOrSameSql = this.DomainFilter.MaxVersionSqlServer != null;

			// An unset or malformed filter version becomes int.MaxValue, so the 'version upper'
			// warning can never fire for it.
			int selfBaseVersion = numberVersion(this.DomainFilter.VersionApplication);
			selfBaseVersion = selfBaseVersion > 0 ? selfBaseVersion : int.MaxValue;
			int originalVersion = numberVersion(backupDescription.VersionApplication);

			if (sameRadicalApplication && !this.DomainFilter.RadicalApplication.Equals(backupDescription.RadicalApplication))
				br.AddWarning(BusinessErrorKinds.BackupServices.BackupFilterWarning, ResourceTypes.Data, "Backup.Common.BackupFilterExplain_NotSameRadApp", backupDescription.RadicalApplication);

			if (sameClient && !this.DomainFilter.ClientIdentity.Equals(backupDescription.ClientIdentity, StringComparison.InvariantCultureIgnoreCase))
				br.AddWarning(BusinessErrorKinds.BackupServices.BackupFilterWarning, ResourceTypes.Data, "Backup.Common.BackupFilterExplain_NotSameClient", backupDescription.ClientIdentity);

			// Warns when the backup's application version is newer than the filter's: a filter at
			// 4.12.345 gives 412345, and a backup at 4.13.0 gives 413000, which triggers it.
			if (versionToUse && selfBaseVersion < originalVersion)
				br.AddWarning(BusinessErrorKinds.BackupServices.BackupFilterWarning, ResourceTypes.Data, "Backup.Common.BackupFilterExplain_VersionUpper", originalVersion);

			if (sameDataSetLabel && !this.DomainFilter.DatasetLabel.Equals(backupDescription.BaseLabel, StringComparison.InvariantCultureIgnoreCase))
				br.AddWarning(BusinessErrorKinds.BackupServices.BackupFilterWarning, ResourceTypes.Data, "Backup.Common.BackupFilterExplain_NotSameBaseLabel", backupDescription.BaseLabel);

			// Warns when the backup was made on a SQL Server version newer than
			// MaxVersionSqlServer.
			if (lowerOrSameSql && backupDescription.VersionSqlServer.CompareTo(this.DomainFilter.MaxVersionSqlServer, VersionCompareMode.Revision) > 0)
				br.AddWarning(BusinessErrorKinds.BackupServices.BackupFilterWarning, ResourceTypes.Data, "Backup.Common.BackupFilterExplain_VersionSqlServerConflicting", Lanlavik.Data.SqlClient.SqlServerVersionHelper.GetSqlServerVersionLabel(backupDescription.VersionSqlServer));

			if (sameDomain)
			{
				if (!this.DomainFilter.IdDomain.Equals(backupDescription.IdDomain))
					br.AddWarning(BusinessErrorKinds.BackupServices.BackupFilterWarning, ResourceTypes.Data, "Backup.Common.BackupFilterExplain_NotSameDomain", backupDescription.IdDomain);
			}

			// Exclusion uses its own error kind, which keeps an excluded domain distinguishable
			// from a mismatched one.
			if (this.ExcludeDomains != null && this.ExcludeDomains.Count > 0)
			{
				if (this.ExcludeDomains.Contains(backupDescription.IdDomain))
					br.AddWarning(BusinessErrorKinds.BackupServices.BackupFilterExcludedDomainWarning, ResourceTypes.Data, "Backup.Common.BackupFilterExplain_DomainExcluded", backupDescription.IdDomain);
			}

			return br;
		}

		/// <summary>
		/// Packs a version into one integer as Major*100000 + Minor*1000 + Build, so 4.12.345 gives
		/// 412345. Null gives -1. A Minor above 99 or a Build above 999 would spill into the next
		/// field, so it is traced and gives -2.
		/// </summary>
		static int numberVersion(Version version)
		{
			if (version == null)
				return -1;
			if (version.Minor > 99 || version.Build > 999)
			{
				Lanlavik.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Version reçue incorrecte (V={0})", version), TraceLevel.Off);
				return -2;
			}
			return version.Build + version.Minor * 1000 + version.Major * 1000 * 100;
		}

		/// <summary>
		/// Initialise l'instance de la classe BackupFilter.
		/// </summary>
		public BackupFilter()
		{
            this.DomainFilter = null;
			// ExcludeDomains has a private setter, so this empty collection is the one callers
			// fill.
			this.ExcludeDomains = new Collection<int>();
		}
	}
}
