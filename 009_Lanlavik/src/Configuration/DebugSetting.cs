using System;
using Microsoft.Win32;

namespace Lanlavik.Configuration
{
    /// <summary>
    /// The debug mode switched on for the machine: the value DebugMode (1) of HKLM\SOFTWARE\Lanlavik (Windows only).
    /// </summary>
    public static class DebugSetting
    {
        public static bool IsActiveDebugModeRegistry
        {
            get
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    return false;
                }

                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Lanlavik"))
                    {
                        return Convert.ToInt32(key?.GetValue("DebugMode") ?? 0) == 1;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
