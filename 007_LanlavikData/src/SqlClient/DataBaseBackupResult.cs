/*
 * Holds one database backup result as seven text properties, and ToString turns them into a single
 * tab-separated line.
 */
using System.Diagnostics.CodeAnalysis;


namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// stockage des resultat de backup
    /// </summary>
    public class DataBaseBackupResult
    {
        public virtual string BddName { get; set; }

        public virtual string Severity { get; set; }

        public virtual string BackUpFile { get; set; }

        /// <summary>
        /// Keeps the "Mb" suffix from being flagged by the identifier casing rule.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Mb")]
        public virtual string BackupSizeMb { get; set; }

        public virtual string BackupDate { get; set; }

        public virtual string Note { get; set; }

        public virtual string TechnicalNote { get; set; }

        public override string ToString()
        {
            // A tab follows every field, including the last, and null fields become empty strings,
            // so each line always has seven separated columns.
            return BddName + "\t" + Severity + "\t" + BackUpFile + "\t" + BackupSizeMb + "\t" + BackupDate + "\t" + Note + "\t" + TechnicalNote + "\t";
        }
    }
}
