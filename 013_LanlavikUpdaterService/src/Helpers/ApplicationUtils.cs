/*
 * Launches a program inside an interactive user's Windows session. StartProcess takes that
 * session's user token, builds the user's environment block from it, and creates the process with
 * both on the interactive desktop. A failed token query or process creation surfaces as a
 * Win32Exception carrying the Win32 error code. The environment block and the token are released
 * on every path, but the process and thread handles returned in PROCESS_INFORMATION are not closed
 * here and pass to the caller.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Lanlavik.UpdaterService.Helpers
{
    /// <summary>
    /// Sequential layout in field order matches the native structure that CreateProcessAsUser
    /// fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PROCESS_INFORMATION
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }

    /// <summary>
    /// Starts a process in a user's Windows session from the updater service (which runs as a
    /// system service): Windows-only, through the Terminal Services and process APIs.
    /// </summary>
    internal static class ApplicationUtils
    {
        /// <summary>
        /// Unicode marshaling makes the strings arrive in the wide-character form that the Unicode
        /// CreateProcessAsUser import expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        /// <summary>
        /// Needed because CreateEnvironmentBlock produces a Unicode block; without it the block
        /// would be read as ANSI.
        /// </summary>
        private const int CREATE_UNICODE_ENVIRONMENT = 0x400;

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(int sessionId, out IntPtr token);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes,
            bool inheritHandles, int creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Runs "exe args" on the interactive desktop of session sessionId, as that session's user.
        /// </summary>
        internal static void StartProcess(string exe, string args, int sessionId, out PROCESS_INFORMATION processInformation)
        {
            IntPtr token;
            // SetLastError on the import is what lets GetLastWin32Error report this call's error
            // code.
            if (!WTSQueryUserToken(sessionId, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            IntPtr environment = IntPtr.Zero;
            try
            {
                // inherit is false, so the block holds the session user's variables rather than
                // the service's own.
                CreateEnvironmentBlock(out environment, token, false);
                // cb must hold the structure size for the call to accept it, and winsta0\default
                // names the interactive desktop so the window shows in the user's session.
                var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)), lpDesktop = @"winsta0\default" };
                // The exe is quoted so that a path with spaces stays one token; with a null
                // application name, the first token of the command line names the program.
                if (!CreateProcessAsUser(token, null, "\"" + exe + "\" " + args, IntPtr.Zero, IntPtr.Zero, false, CREATE_UNICODE_ENVIRONMENT, environment, null, ref startupInfo, out processInformation))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                if (environment != IntPtr.Zero)
                {
                    DestroyEnvironmentBlock(environment);
                }
                // The token was opened before the try, so it is closed even when process creation
                // throws.
                CloseHandle(token);
            }
        }
    }
}
