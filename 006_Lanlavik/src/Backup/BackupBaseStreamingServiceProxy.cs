/*
 * Client helper for IBackupBaseStreamingService, inheriting all behaviour from
 * ServiceProviderHelper.
 */
using System.ServiceModel;
using Lanlavik.ServiceModel;

namespace Lanlavik.Backup
{
    public class BackupBaseStreamingServiceProxy : ServiceProviderHelper<IBackupBaseStreamingService>
    {
    }
}
