/*
 * A serializable exception raised when a backup package cannot be stored or loaded. It can
 * optionally name the backup location involved.
 */
using System;
using System.Runtime.Serialization;
using Lanlavik.Data.Internal;

namespace Lanlavik.Data.Backup
{
	[Serializable]
	public class BackupLocationException : System.Exception
	{
		#region Champs privés

		private readonly BackupLocation _backupLocation;

		#endregion

		#region Constructeurs et destructeur

		protected BackupLocationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public BackupLocationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public BackupLocationException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Sets only the location; the message falls back to the default text of System.Exception.
		/// </summary>
		public BackupLocationException(BackupLocation backupLocation)
		{
			_backupLocation = backupLocation;
		}

		/// <summary>
		/// Chains to the message constructor first, then records the location.
		/// </summary>
		public BackupLocationException(BackupLocation backupLocation, string message)
			: this(message)
		{
			_backupLocation = backupLocation;
		}

		public BackupLocationException()
		{
		}

		#endregion

		#region Propriétés

		/// <summary>
		/// Null unless one of the two constructors that take a BackupLocation was used.
		/// </summary>
		public BackupLocation BackupLocation
		{
			get
			{
				return _backupLocation;
			}
		}

		#endregion

		#region Méthodes

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		#endregion
	}
}
