/*
 * Plain holder for the outcome of one setup run: version, success flag, error text, log path and
 * send flag. It has no behaviour beyond a debugger summary.
 */
namespace Lanlavik.UpdaterService.UpdateManager.Data
{
    using System;
    using System.Diagnostics;

    [DebuggerDisplay("{GetType().Name} : {Version.ToString()} ({TimeStamp}) >> Success : {IsSuccess}")]
    public class SetupLogDescription
    {
        public Version Version { get; set; }

        public Boolean IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public Boolean IsAutomatedInstall { get; set; }

        public DateTime TimeStamp { get; set; }

        public Boolean HasBeenSent { get; set; }

        public string LogPath { get; set; }
    }
}
