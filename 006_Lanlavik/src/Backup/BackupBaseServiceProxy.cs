/*
 * Client helper for IBackupBaseService, inheriting all behaviour from ServiceProviderHelper.
 */
using System.ServiceModel;
using Lanlavik.ServiceModel;

namespace Lanlavik.Backup
{
    public class BackupBaseServiceProxy : ServiceProviderHelper<IBackupBaseService>
    {
    }
}
