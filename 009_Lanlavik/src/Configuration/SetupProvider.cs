using System;
using System.IO;

namespace Lanlavik.Configuration
{
    /// <summary>
    /// Where the setup parameters file is: DefaultConfigFileName, absolute or in SetupInformations.SetupConfigDirectory
    /// (the application's base directory when not set).
    /// </summary>
    public static class SetupProvider
    {
        public const string SetupConfigFileName = "Parameter.Setup.Config";

        public static string DefaultConfigFileName { get; set; } = SetupConfigFileName;

        public static string DefaultConfigFilePath
        {
            get
            {
                string fileName = string.IsNullOrEmpty(DefaultConfigFileName) ? SetupConfigFileName : DefaultConfigFileName;
                return Path.IsPathRooted(fileName) ? fileName : Path.Combine(SetupInformations.SetupConfigDirectory ?? AppDomain.CurrentDomain.BaseDirectory, fileName);
            }
        }
    }

    /// <summary>
    /// The directory of the setup parameters file.
    /// </summary>
    public static class SetupInformations
    {
        public static string SetupConfigDirectory { get; set; }
    }
}
