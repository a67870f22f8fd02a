/*
 * Drives the Windows task scheduler by running schtasks.exe, and starts, stops or looks up Windows
 * services through ServiceController. Each task method builds a schtasks argument line,
 * RunSchtasks runs it without a window and returns its exit code, and 0 counts as success. Off
 * Windows, task lookups and removals report false and creating a task throws, while service
 * lookups, starts and stops report false.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceProcess;

namespace Lanlavik.Platform
{
    /// <summary>
    /// How often a scheduled task runs.
    /// </summary>
    public enum WindowTaskRate
    {
        Once,
        Day,
        Week,
        Month,
    }

    /// <summary>
    /// The tasks of the Windows task scheduler, through schtasks.exe (Windows only: elsewhere no task exists and
    /// none can be made, an InvalidOperationException).
    /// </summary>
    public static class WindowTaskManager
    {
        /// <summary>
        /// Given as the account, it makes schtasks run the task under the local system account.
        /// </summary>
        public const string SystemAccountName = "SYSTEM";

        public static bool ExistWindowsTask(string name)
        {
            // Exit code 0 from /Query means a task with this name was found.
            return IsWindows && RunSchtasks("/Query /TN \"" + name + "\"") == 0;
        }

        public static bool RemoveWindowsTask(string name)
        {
            // /F deletes without asking for confirmation.
            return IsWindows && RunSchtasks("/Delete /F /TN \"" + name + "\"") == 0;
        }

        /// <summary>
        /// Creates (or replaces) the task running the command line at the rate, from the start date and time.
        /// </summary>
        public static bool AddWindowsTask(string name, string commandLine, WindowTaskRate rate, DateTime start, string account)
        {
            Requires.NotNullOrEmpty(name, nameof(name));
            if (!IsWindows)
            {
                throw new InvalidOperationException("The Windows task scheduler is not available.");
            }

            // Once, and any value not listed, map to ONCE.
            string schedule = rate == WindowTaskRate.Day ? "DAILY" : rate == WindowTaskRate.Week ? "WEEKLY" : rate == WindowTaskRate.Month ? "MONTHLY" : "ONCE";
            // /F replaces an existing task of the same name; the invariant culture keeps ":" and
            // "/" as separators, so a start at 14:30 gives /ST 14:30 and /SD writes the day, the
            // month and the four-digit year.
            string arguments = string.Format(CultureInfo.InvariantCulture, "/Create /F /TN \"{0}\" /TR \"{1}\" /SC {2} /ST {3:HH:mm} /SD {3:dd/MM/yyyy} /RU \"{4}\"", name, commandLine, schedule, start, account);
            return RunSchtasks(arguments) == 0;
        }

        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        private static int RunSchtasks(string arguments)
        {
            var info = new ProcessStartInfo("schtasks.exe", arguments) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                // Both redirected outputs are read to their end before waiting; their text is
                // discarded and only the exit code is used.
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }

    /// <summary>
    /// The Windows services of the machine (Windows only: elsewhere none exists).
    /// </summary>
    public class WindowServicesManager
    {
        public bool ExistService(string name)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }

            foreach (ServiceController service in ServiceController.GetServices())
            {
                // Service names are matched ignoring case.
                if (string.Equals(service.ServiceName, name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public bool StartService(string name)
        {
            return Change(name, ServiceControllerStatus.Running, service => service.Start());
        }

        public bool StopService(string name)
        {
            return Change(name, ServiceControllerStatus.Stopped, service => service.Stop());
        }

        private bool Change(string name, ServiceControllerStatus wanted, Action<ServiceController> action)
        {
            if (!ExistService(name))
            {
                return false;
            }

            try
            {
                using (var service = new ServiceController(name))
                {
                    // A service already in the wanted state is left alone and still counts as
                    // success.
                    if (service.Status != wanted)
                    {
                        action(service);
                        // Waits up to 30 seconds; a service that has not reached the state by then
                        // raises the timeout handled below.
                        service.WaitForStatus(wanted, TimeSpan.FromSeconds(30));
                    }

                    return true;
                }
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is System.ServiceProcess.TimeoutException)
            {
                // Start or stop failures and timeouts are traced as warnings with the service name
                // and reported as false; other exceptions reach the caller.
                Diagnostics.Trace.Write(exception, "WindowServicesManager: " + name, Diagnostics.TraceLevel.Warning);
                return false;
            }
        }
    }
}
