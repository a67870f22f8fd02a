/*
 * Holds the default backup type and creates a memento for a host on demand, then spreads it up to
 * the host's owners.
 */
using Lanlavik.Data.Properties;
using Lanlavik.Diagnostics;
using Lanlavik.Utilities;

namespace Lanlavik.Data.Backup
{
    public static class EntityBackupManager
    {
        private static BackupType _backupTypeByDefault;
        public static BackupType BackupTypeByDefault
        {
            get { return _backupTypeByDefault; }
            set { _backupTypeByDefault = value; }
        }

        internal static void CreateMemento(IMementoHost host)
        {
            // Does nothing when the host already has a memento; a null result from CreateMemento
            // also leaves the host untouched.
            if (host.Memento == null)
            {
                IMemento memento = host.CreateMemento(null);
                if (memento != null)
                {
                    host.Memento = memento;
                    memento.DistributeToParent(host);
                }
            }
        }     
    }
}
