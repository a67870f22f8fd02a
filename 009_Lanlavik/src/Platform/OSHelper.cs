using System;

namespace Lanlavik.Platform
{
    /// <summary>
    /// The processor architecture of the operating system.
    /// </summary>
    public enum OSPlatformEnum
    {
        Unknown = 0,
        X86 = 1,
        X64 = 2,
    }

    /// <summary>
    /// Informations on the operating system.
    /// </summary>
    public static class OSHelper
    {
        /// <summary>
        /// "Microsoft Windows NT 10.0.19045.0" and the like.
        /// </summary>
        public static string OSVersion
        {
            get { return Environment.OSVersion.VersionString; }
        }

        public static string ServicePack
        {
            get { return Environment.OSVersion.ServicePack; }
        }

        public static OSPlatformEnum Platform
        {
            get { return Environment.Is64BitOperatingSystem ? OSPlatformEnum.X64 : OSPlatformEnum.X86; }
        }

        /// <summary>
        /// The product type of Windows: 1 for a workstation, 2 for a domain controller, 3 for a server
        /// (0 when unknown, as off Windows).
        /// </summary>
        public static int GetOSProductType()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return 0;
            }

            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\ProductOptions"))
                {
                    switch (key?.GetValue("ProductType") as string)
                    {
                        case "WinNT": return 1;
                        case "LanmanNT": return 2;
                        case "ServerNT": return 3;
                        default: return 0;
                    }
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
