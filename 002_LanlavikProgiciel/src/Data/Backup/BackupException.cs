/*
 * Reports a backup failure as a PackageException that can also carry a DomainFilter naming the
 * software concerned. Every constructor sets that filter, and the message-only constructors pass
 * null through to the overloads that take one.
 */
#region Initialisations
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Lanlavik.Data;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Package;
using Lanlavik.Progiciel.Data.Domain;
#endregion
namespace Lanlavik.Progiciel.Data.Backup
{
	/// <summary>
	/// Exception personnalisée pour le service de sauvegarde
	/// </summary>
	[Serializable]
	public class BackupException : PackageException
	{
		private DomainFilter _softwareInformation;

		public DomainFilter SoftWareInformation
		{
			get { return _softwareInformation; }
			set { _softwareInformation = value; }
		}

		#region Sérialisation

		/// <summary>
		/// Deserialization leaves the filter null, and GetObjectData writes only the base data, so
		/// the filter is lost when the exception is serialized and read back.
		/// </summary>
		protected BackupException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			_softwareInformation = null;
		}
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		#endregion

		#region constructeurs

		public BackupException(String message, Exception innerException) : this(null, message, innerException) { }
		public BackupException(String message) : this(null, message) { }
		public BackupException()
		{
			_softwareInformation = null;
		}
		public BackupException(DomainFilter softWareInformation, String message, Exception innerException)
			: base(message, innerException)
		{
			this._softwareInformation = softWareInformation;
		}
		public BackupException(DomainFilter softWareInformation, string message)
			: base(message)
		{
			this._softwareInformation = softWareInformation;
		}
		public BackupException(DomainFilter softWareInformation)
		{
			this._softwareInformation = softWareInformation;
		}
		#endregion
	}
}
