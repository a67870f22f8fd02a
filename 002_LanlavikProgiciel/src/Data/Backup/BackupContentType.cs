using System.Runtime.Serialization;
using Lanlavik.Data;
using Lanlavik.Resources;

namespace Lanlavik.Progiciel.Data.Backup
{
    /// <summary>
    /// Backup content type
    /// </summary>
    [DataContract]
    [EnumDescription("Backup.Common")]
    public enum BackupContentType
    {
        /// <summary>
        /// Domain type
        /// </summary>
        [EnumMember]
        [EnumValueDescription("Domain", ResourcesSource.Framework)]
        Domain
    }
}
