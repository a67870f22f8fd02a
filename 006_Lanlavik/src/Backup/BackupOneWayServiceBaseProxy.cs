/*
 * Client helper for IBackupBaseOneWayService, inheriting all behaviour from ServiceProviderHelper.
 */
using Lanlavik.ServiceModel;

namespace Lanlavik.Backup
{
    public class BackupOneWayServiceBaseProxy : ServiceProviderHelper<IBackupBaseOneWayService>
    {
    }
}
