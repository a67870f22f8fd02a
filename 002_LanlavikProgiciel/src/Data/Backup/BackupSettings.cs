using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Lanlavik.Data.Backup;
using Lanlavik.Data.SqlClient;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Data.Backup
{
	/// <summary>
	/// Cette classe représente les propriétés de sauvegardes demandées par le client.
	/// </summary>
	[DataContract]
	public class BackupSettings
	{
		/// <summary>
		/// Le libellé pour un Serveur
		/// </summary>
		private const string LABELSERVER = "Sauvegarde Serveur";

		[DataMember(Name = "Id")]
		private Guid _id;
		/// <summary>
		/// Obtient l'identifiant.
		/// </summary>
		public Guid Id
		{
			get { return _id; }
			internal set { _id = value; }
		}

		/// <summary>
		/// The filter is readonly and set only by the constructors.
		/// </summary>
		[DataMember(Name = "DomainFilter")]
		private readonly DomainFilter _domain;
		/// <summary>
		/// Obtient le filtre de domaine.
		/// </summary>
		public DomainFilter Domain
		{
			get { return _domain; }
		}

		[DataMember(Name = "Locations")]
		private readonly Dictionary<BackupSettingsLocationType, BackupLocation> _locations = new Dictionary<BackupSettingsLocationType, BackupLocation>();
		/// <summary>
		/// Obtient les emplacements de sauvegardes.
		/// </summary>
		public Dictionary<BackupSettingsLocationType, BackupLocation> Locations
		{
			get { return _locations; }
		}

		[DataMember(Name = "AuthorizedActions")]
		private readonly BackupTriggerType _authorizedActions;
		/// <summary>
		/// Les types de sauvegardes autorisés.
		/// </summary>
		public BackupTriggerType AuthorizedActions
		{
			get { return this._authorizedActions; }
		}

		/// <summary>
		/// Example: new settings keep 5 copies unless the turnover is changed.
		/// </summary>
		const int DefaultTurnOver = 5;

		[DataMember(Name = "IsEndDomainBackupActive")]
		private bool _isEndDomainBackupActive;
		/// <summary>
		/// Obtient ou définie si les sauvegardes de fin de domaine sont actifs.
		/// </summary>
		public bool IsEndDomainBackupActive
		{
			get { return _isEndDomainBackupActive; }
			set { _isEndDomainBackupActive = value; }
		}

		[DataMember(Name = "EndDomainTurnOver")]
		private int _endDomainTurnOver;
		/// <summary>
		/// Obtient ou définie combien de copies peut on faire de la sauvegarde.
		/// </summary>
		public int EndDomainTurnOver
		{
			get { return _endDomainTurnOver; }
			set
			{
				if (_endDomainTurnOver != value)
				{
					_endDomainTurnOver = value;
				}
			}
		}

		#region constructeurs
		public BackupSettings(DomainFilter domain)
		{
			this._id = Guid.NewGuid();
			this._endDomainTurnOver = DefaultTurnOver;

			_domain = domain;
			// This replaces the initialiser's dictionary with another empty one; the overloads
			// below can replace it again.
			_locations = new Dictionary<BackupSettingsLocationType, BackupLocation>();
		}
		public BackupSettings(DomainFilter domain, BackupTriggerType authorizedActions, Dictionary<BackupSettingsLocationType, BackupLocation> locations)
			: this(domain)
		{
			_authorizedActions = authorizedActions;
			// The caller's dictionary is kept as is, not copied, and a null dictionary is
			// accepted.
			_locations = locations;
		}
		public BackupSettings(Guid id, DomainFilter domain, BackupTriggerType authorizedActions, Dictionary<BackupSettingsLocationType, BackupLocation> locations)
			: this(domain, authorizedActions, locations)
		{
			// The constructor chain first assigns a new Guid, then overwrites it with the supplied
			// id.
			_id = id;
		}
		#endregion
	}
}
