/*
 * Plain data holders for a backup set header and the database files it lists. Every property is
 * settable with no validation, and Files may be any enumerable sequence or null.
 */
using System;
using System.Collections.Generic;

namespace Lanlavik.Data.SqlClient {
	public class BackupHeaderEntity {
		public short Position { get; set; }
		public DateTime BackupFinishDate { get; set; }
		public string DatabaseName { get; set; }
		public int BackupType { get; set; }
		public byte CompatibilityLevel { get; set; }
		public int DatabaseVersion { get; set; }
		public IEnumerable<BackupFileEntity> Files { get; set; }
	}

	public class BackupFileEntity {
		public string LogicalName { get; set; }
		public string PhysicalName { get; set; }
		public string FileGroupName { get; set; }
		public string FileType { get; set; }
	};
}
