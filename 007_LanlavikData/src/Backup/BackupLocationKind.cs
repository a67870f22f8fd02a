using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Lanlavik.Resources;

namespace Lanlavik.Data.Backup
{
    /// <summary>
    /// Types d'accès pour l'envoi et la réception des sauvegarde.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    [DataContract]
    [EnumDescription("Backup.Common")]
    public enum BackupLocationKind
    {
        /// <summary>
        /// Serveur local
        /// </summary>
        [EnumValueDescription("Local", ResourcesSource.IWResources)]
        [EnumMember]
        Local = 0x01,
        /// <summary>
        /// Serveur FTP
        /// </summary>
        [EnumValueDescription("Server", ResourcesSource.IWResources)]
        [EnumMember]
        Server = 0x02,
        /// <summary>
        /// Site web
        /// </summary>
        [EnumValueDescription("Web", ResourcesSource.IWResources)]
        [EnumMember]
        Web = 0x03,
        /// <summary>Le poste client (même valeur que <see cref="Local"/>).</summary>
        ClientComputer = Local,
        /// <summary>Le fournisseur de services (même valeur que <see cref="Server"/>).</summary>
        ServiceProvider = Server
    }
}
