/*
 * Console variant of the command-line monitor, always built with Windows mode off.
 */
using Lanlavik.Data.Process;
using Lanlavik.Diagnostics;

namespace Lanlavik.Data.Backup
{
	public class ConsoleBackupProcessMonitor : CommandLineBackupProcessMonitor
	{
		public ConsoleBackupProcessMonitor() : base(false)
		{
		}
	}
}
