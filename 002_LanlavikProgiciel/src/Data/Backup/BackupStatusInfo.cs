using Lanlavik.Data;
using Lanlavik.Data.Process;
using System.Runtime.Serialization;

namespace Lanlavik.Progiciel.Data.Backup
{
	/// <summary>
	/// Cette classe représente les informations concernant l'état du service.
	/// </summary>
	[DataContract]
	public class BackupStatusInfo
	{
		/// <summary>
		/// Obtient ou définie si le service est arrêté.
		/// </summary>
		[DataMember]
		public bool IsDead { get; set; }

		/// <summary>
		/// Le status couramment utilisé dans un background worker.
		/// </summary>		
		[DataMember]
		public WorkStateProcessus Status { get; set; }

		/// <summary>
		/// Description d'erreur.
		/// </summary>
		[DataMember]
		public BusinessResult BR { get; set; }

		/// <summary>
		/// The status starts as Nothing, with no business result attached.
		/// </summary>
		public BackupStatusInfo(bool isDead)
		{
			this.IsDead = isDead;
			this.Status = WorkStateProcessus.Nothing;
			this.BR = null;
		}
		public BackupStatusInfo(bool isDead, WorkStateProcessus status, BusinessResult br)
		{
			this.IsDead = isDead;
			this.Status = status;
			this.BR = br;
		}
	}
}
