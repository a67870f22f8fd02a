/*
 * Describes a backup package file. It narrows the base package file info to a BackupDescription,
 * throws when a description of any other type is set, and adds an IsDead flag that is serialized
 * under that name.
 */
using System;
using System.Runtime.Serialization;

using Lanlavik.Data;
using Lanlavik.Data.Package;
using Lanlavik.Data.Backup;


namespace Lanlavik.Progiciel.Data.Backup
{
	/// <summary>
	/// Information le package de sauvegarde
	/// </summary>
	[DataContract]
	[KnownType(typeof(PackageFileInfo))]
	[KnownType(typeof(BackupDescription))]
	public class BackupFileInfo : PackageFileInfo
	{
		#region Champs

		[DataMember(Name = "IsDead")]
		private bool _isDead;

		#endregion

		#region Accesseurs

		public BackupDescription BackupDescription
		{
			// The as cast yields null when no description, or one that is not a BackupDescription,
			// is held, instead of throwing.
			get { return ContainerRootDescription as BackupDescription; }
		}
		/// <summary>
		/// Obtient ou définie si l'opération est mort.
		/// </summary>
		public bool IsDead
		{
			get { return _isDead; }
			set { _isDead = value; }
		}
		#endregion
		
		#region surcharge interne

		protected override void SetDescription(ContainerRootDescription description)
		{
			// A null description also fails the is test and throws ArgumentException.
			if (!(description is BackupDescription))
			{
				throw new ArgumentException("The description was be type : 'backupDescription'", "description");
			}
			base.SetDescription(description);
		}

		#endregion

		#region Constructeurs

		public BackupFileInfo() : this(null, null) { }
		public BackupFileInfo(ContainerRootDescription description, BackupLocation location) : base(description, location) { }
		public BackupFileInfo(ContainerRootDescription description, BackupLocation location, string fileName) : base(description, location, fileName) { }

		#endregion
	}
}
