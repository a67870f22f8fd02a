using Lanlavik.ComponentModel;
using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.Backup;
using Lanlavik.Configuration;
using Lanlavik.Data.Package;
using Lanlavik.Data.Resources;
using Lanlavik.Data.Process;
using Lanlavik.Data.MasterDetail;
using Lanlavik.Resources;
using Lanlavik.Resources.Handling;

namespace Lanlavik.Data.Backup
{
  /// <summary>
  /// Processus de sauvegarde en mode commande ou script (pas de GUI)
  /// </summary>
  public class ConsoleBackupProcessMonitor : CommandLineBackupProcessMonitor
  {
    /// <summary>
    /// Always console mode: WindowsMode is false.
    /// </summary>
    public ConsoleBackupProcessMonitor()
      : base( false )
    {
    }
  }
}
